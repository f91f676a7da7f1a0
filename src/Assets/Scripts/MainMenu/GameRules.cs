using UnityEngine;

/// <summary>
/// The game rules window: shown at the first start until the player accepts the rules (kept in the prefs).
/// Accepting goes on with the menu's first-start flow.
/// </summary>
public class GameRules : MonoBehaviour
{
    public static bool gameRulesBeenAccepted
    {
        get
        {
            return SPlayerPrefs.GetInt("GameRules.gameRulesBeenAccepted", 0) == 1;
        }
        set
        {
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", value ? 1 : 0);
            SPlayerPrefs.Save();
        }
    }

    public void AcceptRules()
    {
        gameRulesBeenAccepted = true;
        Destroy(gameObject);
        MainMenu.Instance.OnFirstSceneLoad();
    }
}
