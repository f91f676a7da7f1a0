/*
 * Cheat screen controller. On Start it fills content with one CheatItem row per editable value and
 * sets the static flag that enables the per-challenge cheat buttons. Rows commit their values to
 * GameConstants when disabled, so ClearCheats tears them down, resets, and rebuilds them from the
 * cleared values. Leaving through StartGame, MainMenu or Escape copies the god-mode toggle into
 * GameConstants.Cheats and saves before loading a scene. The bottom panel opens only after the
 * scroll view has slowed down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cheats : MonoBehaviour
{
    public Transform content;
    public OpenableWindow openable;
    public ScrollRect itsTRect;
    public Toggle GodMode;

    private Coroutine openRoutine;
    /// <summary>
    /// Static, so it stays set after this screen is gone; nothing in this class sets it back to
    /// false.
    /// </summary>
    public static bool challengeCheatOn = false;

    void Awake()
    {
        GodMode.isOn = GameConstants.Cheats.GodMode;
    }

    // Use this for initialization
    void Start()
    {

        AddItems();
        challengeCheatOn = true;
    }

    private void RemoveItems()
    {
        // Walks backwards over the children. Each child is deactivated first so its
        // CheatItem.OnDisable commits the typed value. Destroy only takes effect at the end of the
        // frame, so childCount and the indices stay valid during the loop.
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            content.GetChild(i).gameObject.SetActive(false);
            Destroy(content.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Every row comes from the same prefab and gets the current value plus a label.
    /// CheatItem.OnDisable uses that label as its key, so the two lists of strings must stay
    /// identical.
    /// </summary>
    private void AddItems()
    {
        GodMode.isOn = GameConstants.Cheats.GodMode;

        GameObject go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        CheatItem ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Money, "Money");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.AlienBlood, "Blood");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Katana, "Katana");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Helmet, "Helmet");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.MaxFloor, "Start Floor (-8)");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.DeadCntr, "Deads");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.ManCntr, "Man kills");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.TitsCntr, "Tits kills");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.CatCntr, "Cat kills");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.BrickCntr, "Bricks destroy");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.BottleCntr, "Bottle destroy");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Achievements.WFPotCntr, "Flower Hater");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Cheats.EnergyPossibility, "Energy Possibility +");

        go = Instantiate(Resources.Load("Prefabs/UI/CheatItem"), content) as GameObject;
        ch = go.GetComponent<CheatItem>();
        ch.Initialize(GameConstants.Cheats.BoxPossibility, "Box Possibility +");
    }


    public void ClearCheats()
    {
        RemoveItems();
        // Clear runs after the old rows have committed their edits, so it overrides them. AddItems
        // then shows the cleared values and the result is saved.
        GameConstants.Cheats.Clear();
        AddItems();
        ToTheTop.SaveLoadData.SaveData();
    }

    public void StartGame()
    {
        GameConstants.Cheats.GodMode = GodMode.isOn;
        // The game counter is saved before ClearGameData resets the session state.
        GameConstants.Statistics.GamesCntr++;
        ToTheTop.SaveLoadData.SaveData();
        GameConstants.ClearGameData();

        // Players who haven't finished the tutorial are sent to the tutorial scene instead of the
        // game.
        if (GameConstants.Tutorial.isComplete)
        {
            SceneManager.LoadScene("Game");
        }
        else
        {
            SceneManager.LoadScene("Tutorial");
        }
    }

    public void MainMenu()
    {
        GameConstants.Cheats.GodMode = GodMode.isOn;
        ToTheTop.SaveLoadData.SaveData();
        SceneManager.LoadScene("MainMenu");
    }

    // Update is called once per frame
    void Update()
    {
        // Escape takes the same path as the menu button, so the toggle is saved too.
        if (Input.GetKeyDown(KeyCode.Escape))
            MainMenu();
    }

    /// <summary>
    /// Stops a pending open first so the panel cannot open after being told to close.
    /// </summary>
    public void BottomPanelAway() {
        if (openRoutine != null)
            StopCoroutine(openRoutine);
        openRoutine = null;

        openable.CloseMe();
    }

    public void BottomPanelCome() {
        // Only one open routine runs at a time, so repeat calls while it is waiting are ignored.
        if (openRoutine == null)
            openRoutine = StartCoroutine(OpenRoutine());
    }

    IEnumerator OpenRoutine() {
        // Waits frame by frame until the vertical scroll speed is at or below 0.1.
        while (Mathf.Abs(itsTRect.velocity.y) > 0.1f) {
            yield return null;
        }

        openable.OpenMe();
    }
}
