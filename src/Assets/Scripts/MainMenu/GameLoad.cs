using UnityEngine;

/// <summary>
/// Loads the game once, at the start, before the menu wakes (InitializeTTT runs it): the saved game (with the
/// device's language when it holds none), the localization and the active hero, then sends the app-start
/// telemetry. The main menu waits for LoadCompleted.
/// </summary>
public static class GameLoad
{
    public static bool LoadCompleted = false;
    public static float mainMenuLoadingProgress = 0f;

    public static void Load()
    {
        ToTheTop.SaveLoadData.LoadData();
        if (string.IsNullOrEmpty(GameConstants.Settings.Language))
        {
            GameConstants.Settings.Language = GameStatistics.GetLanguage();
        }
        LocalizationManager.LoadLocalizedText("Localization/English");

        JsonClasses.Players players = JsonUtility.FromJson<JsonClasses.Players>(Resources.Load<TextAsset>("JsonData/Players").text);
        GameConstants.Player.Set(players.PlayersList[GameConstants.ActivePlayer]);

        Telemetry.SendAppStartStats(GameStatistics.AppStartJson());

        LoadCompleted = true;
    }
}
