/*
 * Runs the main menu scene through a single static Instance that wires UI text, windows and
 * sliding panels, loads challenges and player data on Start, and opens any window requested
 * through the static forceOpen index. The first Start in a run waits for GameLoad.LoadCompleted
 * and then takes the rules, nickname, tips or open-effects path; later Starts snap the panels
 * straight to their opened layout. A repeating SlowUpdate coroutine counts down the gift and share
 * panel timers and slides those panels back when time runs out. Buttons route to sub-windows,
 * popups and the Game or Tutorial scene, and disabling the menu saves data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// main game menu
/// </summary>
public partial class MainMenu : MonoBehaviour
{
    //---text and graphics---//
    public Text Money;
    public Text AlienBlood;
    public Text Energy;
    public Text Katana;
    public Text Helmet;
    public Text PopupText;
    public Appearable shopAppearable;
    public Appearable challengesAppearable;
    public Appearable achievementsAppearable;
    public Appearable leaderboardAppearable;
    public Appearable settingsAppearable;
    public Appearable infoAppearable;
    public GameObject[] PlayersButtons;
    public GameObject TipsG;

    public GameObject shopPrefab;
    public GameObject giftWindow;
    public GameObject NickNameWindow;
    public GameObject StartTutorialWindow;
    public GameObject startGameButton;
    public GameObject openGiftPanelButton;
    public GameObject openSharePanelButton;

    public InfoWindow infoWindow;
    public ExitGameWindow exitGameWindow;

    public Transform rightPanel;
    public Transform rightPanelOpenedPosition;
    public Transform rightPanelClosedPosition;

    public Transform giftPanel;
    public Transform giftPanelOpenedPosition;
    public Transform giftPanelPreOpenedPosition;
    public Transform giftPanelClosedPosition;

    public Transform sharePanel;
    public Transform sharePanelOpenedPosition;
    public Transform sharePanelPreOpenedPosition;
    public Transform sharePanelClosedPosition;

    public OpenableWindow playButtonWindow;

    public MainMenuPlayersAnimation mainMenuPlayersAnimationInst;

    public Text bestFloorCountLabel;
    public GameObject bestFloor;

    public GameObject gameRules;

    //---work vars---//

    public static MainMenu Instance { get; private set; }

    /// <summary>
    /// Seconds a gift or share panel stays fully out after IWantSeeGiftWindow or
    /// IWantSeeShareWindow; the matching time fields count down from these values.
    /// </summary>
    private float defaultShowGiftPanelTime = 2.0f;
    private float showGiftPanelTime = 0;

    private float defaultShowSharePanelTime = 2.0f;
    private float showSharePanelTime = 0;

    /// <summary>
    /// Popup text grows over 0.3 s, holds for 0.9 s and shrinks over 0.3 s, 1.5 s in total.
    /// </summary>
    private float scaleUpTime = 0.3f;
    private float scaleDownTime = 0.3f;
    private float scaleNoneTime = 0.9f;

    /// <summary>
    /// Last InitializeTTT.currentCloseableId seen; it starts at -1, so the first Update refreshes
    /// the player look unless the current id is also -1.
    /// </summary>
    private int lastActiveWindowId = -1;

    /// <summary>
    /// Handle of the running SlowUpdate loop, kept so the loop can be stopped or checked before
    /// starting another.
    /// </summary>
    protected Coroutine _slowUpdate;
    /// <summary>
    /// Delay in seconds before the play button opens; it is also passed to every SmoothMove call.
    /// </summary>
    public static float animationsStartDelay = 0.0f;

    /// <summary>
    /// Window index to open on the next Start; -1 means none, and ShowCurrentWindow resets it after
    /// use.
    /// </summary>
    public static int forceOpen = -1;
    /// <summary>
    /// True only until the first Start in this run completes; it selects the first-load flow over
    /// the replay flow.
    /// </summary>
    private static bool firstStart = true;

    /// <summary>
    /// Parsed JsonData/Players data, shared statically and replaced on each Start.
    /// </summary>
    public static JsonClasses.Players Players;


    void Awake()
    {
    }


    /// <summary>
    /// Re-enabling the menu reruns Start by hand once an Instance exists, so data reload and the
    /// replay effects happen again; on the very first enable Instance is still null and Unity's own
    /// Start call does the setup.
    /// </summary>
    private void OnEnable()
    {
        if (Instance != null) Start();
    }


    void Start()
    {
        // Instance is assigned only when empty; a destroyed earlier instance compares equal to
        // null under Unity's object equality, so a reloaded scene takes over.
        if (Instance == null) Instance = this;

        GameConstants.Tutorial.onTheWayFromTutorialToMainMenu = false;

        ChallengeUtils.LoadChallenges();
        LoadPlayersData();

        // The five appearable windows are switched on before ShowCurrentWindow may call Open on
        // one of them.
        MakeAllActive();
        ShowCurrentWindow();
        MainMenuPlayerControl.UpdateMe();

        // The first Start defers the opening sequence until loading completes and counts an app
        // start; later Starts restore the opened layout at once.
        if (firstStart)
        {
            StartCoroutine(OnLoadComplete(OnFirstSceneLoad));
            ToTheTop.SaveLoadData.IncreaseAppStartCntr();
        }
        else
        {
            ShowOpenedMenuEffectsAgain();
        }

        MainMenuPlayerControl.UpdateMe();
        Telemetry.OpenScene("MainMenu");

        firstStart = false;
    }

    /// <summary>
    /// Polls once per frame until GameLoad.LoadCompleted is true, then invokes the callback once.
    /// </summary>
    private System.Collections.IEnumerator OnLoadComplete(System.Action onLoadComplete)
    {
        while (!GameLoad.LoadCompleted)
        {
            yield return null;
        }
        onLoadComplete();
    }


    /// <summary>
    /// Loads the MainMenu scene, remembering index in forceOpen, when no menu exists or
    /// MainMenuLoadController reports false; otherwise it does nothing.
    /// </summary>
    public static void OpenMainMenuWindow(int index)
    {
        if (Instance == null || MainMenuLoadController.GetState() == false)
        {
            forceOpen = index;
            LoadingWindow.LoadScene("MainMenu");
        }
    }

    void ShowCurrentWindow()
    {
        if (forceOpen != -1)
        {
            // Window.Daily, Window.Achievements and Window.Shop name their cases, while 2, 4 and 5
            // open the leaderboard, settings and info window; any other index opens nothing.
            switch (forceOpen)
            {
                case Window.Daily: challengesAppearable.Open(); break;
                case Window.Achievements: achievementsAppearable.Open(); break;
                case 2: leaderboardAppearable.Open(); break;
                case Window.Shop: shopAppearable.Open(); break;
                case 4: settingsAppearable.Open(); break;
                case 5: infoWindow.TurnItOn(); break;
            }
        }
        forceOpen = -1;
    }

    void MakeAllActive()
    {
        shopAppearable.gameObject.SetActive(true);
        challengesAppearable.gameObject.SetActive(true);
        achievementsAppearable.gameObject.SetActive(true);
        leaderboardAppearable.gameObject.SetActive(true);
        settingsAppearable.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows one first-load step only. The game rules prefab comes first while the rules are
    /// unaccepted; otherwise the nickname window appears if no name is set, or tips if they are on,
    /// and the animated opening runs only when none of these applies.
    /// </summary>
    public void OnFirstSceneLoad()
    {
        if (!GameRules.gameRulesBeenAccepted)
        {
           Instantiate(gameRules);
           return;
        }

        if (string.IsNullOrEmpty(GameConstants.Settings.Name))
        {
            Instance.NickNameWindow.SetActive(true);
        }
        else if (GameConstants.Settings.isTipsOn)
        {
            Instance.TipsG.SetActive(true);
        }
        else
        {
            Instance.StartOpenMenuEffects();
        }
    }

    public void ShowOpenedMenuEffectsAgain()
    {
        // Restarts SlowUpdate so only one loop runs, snaps the panels to their opened spots with
        // the gift panel closed, then brings the gift and share panels out for their timed
        // showing.
        if (_slowUpdate != null) StopCoroutine(_slowUpdate);

        _slowUpdate = StartCoroutine(SlowUpdate());
        ResetToOpenedAgain();

        IWantSeeGiftWindow();
        IWantSeeShareWindow();
    }

    public void StartOpenMenuEffects()
    {
        // SlowUpdate starts and the panels reset to their closed positions only on the first call;
        // a repeated call skips the reset and just reruns the slide-in moves.
        if (_slowUpdate == null)
        {
            _slowUpdate = StartCoroutine(SlowUpdate());
            ResetOpenMenuEffects();
        }

        IWantSeeShareWindow();
        IWantSeeGiftWindow();

        OpenPanels();

        OpenPlayButton();

        mainMenuPlayersAnimationInst.StartAnimation();
    }
    
    /// <summary>
    /// Places the right panel, gift panel, play button and players at their closed positions, the
    /// starting point for the opening animation.
    /// </summary>
    public void ResetOpenMenuEffects()
    {
        rightPanel.transform.position = rightPanelClosedPosition.transform.position;
        giftPanel.transform.position = giftPanelClosedPosition.transform.position;
        playButtonWindow.window.transform.position = playButtonWindow.closedPosition.transform.position;
        mainMenuPlayersAnimationInst.ResetPositions();
    }

    public void ResetToOpenedAgain()
    {
        rightPanel.transform.position = rightPanelOpenedPosition.transform.position;
        giftPanel.transform.position = giftPanelClosedPosition.transform.position;
        playButtonWindow.window.transform.position = playButtonWindow.openedPosition.transform.position;
        mainMenuPlayersAnimationInst.SetToOpened();
    }

    void OpenPlayButton()
    {
        StartCoroutine(OpenPlayButtonCor());
    }

    System.Collections.IEnumerator OpenPlayButtonCor()
    {
        yield return new WaitForSeconds(animationsStartDelay);
        playButtonWindow.OpenMe(null);
    }


    /// <summary>
    /// The right panel goes fully closed, while the gift and share panels only move back to their
    /// pre-opened positions with their open buttons shown.
    /// </summary>
    public void ClosePanels(bool force = false)
    {
        CloseRightPanel(force);
        CloseGiftWindow(force);
        CloseShareWindow(force);
    }

    public void OpenPanels(bool force = false)
    {
        OpenRightPanel(force);
        PreOpenGiftPanel(force);
        PreOpenSharePanel(force);
    }

    #region Panels

    void CloseRightPanel(bool force = false)
    {
        rightPanel.SmoothMove(rightPanelClosedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
    }

    void OpenRightPanel(bool force = false)
    {
        rightPanel.SmoothMove(rightPanelOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
    }

    /// <summary>
    /// Unlike the other moves, opening the share and gift windows defaults to force = true; the
    /// open button is hidden while the panel is out.
    /// </summary>
    private void OpenShareWindow(bool force = true)
    {
        sharePanel.SmoothMove(sharePanelOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
        openSharePanelButton.SetActive(false);
    }

    private void CloseShareWindow(bool force = false)
    {
        sharePanel.SmoothMove(sharePanelPreOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
        if (openSharePanelButton != null)
        {
            openSharePanelButton.SetActive(true);
        }
    }

	private void PreOpenSharePanel(bool force = false)
	{
		sharePanel.SmoothMove(sharePanelPreOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
		openSharePanelButton.SetActive(true);
	}

    private void OpenGiftWindow(bool force = true)
    {
        giftPanel.SmoothMove(giftPanelOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
        openGiftPanelButton.SetActive(false);
    }

    private void CloseGiftWindow(bool force = false )
    {
        giftPanel.SmoothMove(giftPanelPreOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
        if (openGiftPanelButton != null)
        {
            openGiftPanelButton.SetActive(true);
        }
    }
    
    void PreOpenGiftPanel(bool force = false )
    {
        giftPanel.SmoothMove(giftPanelPreOpenedPosition, GameConstants.MovePanelTime, force, animationsStartDelay);
        openGiftPanelButton.SetActive(true);
    }

    public void CloseAppButtonPressed()
    {
        exitGameWindow.ShowQuitGameWindow();
    }
    #endregion

    /// <summary>
    /// Spawns the AchievementsEffect prefab from Resources as a child of the menu and passes it the
    /// image path; the jingle plays only when InitializeTTT has an instance.
    /// </summary>
    public void ShowAchievementEffect(string imagePath)
    {
        GameObject AchievementObj = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), transform) as GameObject;
        AchievementEffect achievementEffect = AchievementObj.GetComponent<AchievementEffect>();
        achievementEffect.SetImagePath(imagePath);
        if (InitializeTTT.Instance != null)
            InitializeTTT.PlaySound("Sounds/medals_jingle");
    }

    public void OpenInfoWindow()
    {
        Telemetry.OpenScene("Info");
        infoWindow.TurnItOn();
    }

    public void ShowRecordIfNeed()
    {
        // The record badge appears only for a best floor of 2 or more; at 0 or 1 it is hidden.
        if (GameConstants.BestFloor > 1)
        {
            bestFloor.SetActive(true);
            bestFloorCountLabel.text = GameConstants.BestFloor.ToString();
        }
        else
        {
            bestFloor.SetActive(false);
        }
    }

    /// <summary>
    /// Unity also calls OnDisable when the object is destroyed, so leaving the scene saves data
    /// too.
    /// </summary>
    private void OnDisable()
    {
        ToTheTop.SaveLoadData.SaveData();
    }

    /// <summary>
    /// The JSON is parsed before the active player is read and the player buttons are filled; a
    /// null result is only logged.
    /// </summary>
    void LoadPlayersData()
    {
        TextAsset json = Resources.Load<TextAsset>("JsonData/Players");
        Players = JsonUtility.FromJson<JsonClasses.Players>(json.text);

        if (Players == null) { Utils.LOG_ERROR("Players data is empty"); }

        ToTheTop.SaveLoadData.GetActivePlayer();
        FillPlayersLists();
    }

    void FillPlayersLists()
    {
        // Fills at most as many PlayerItem buttons as exist, and extra players are ignored; each
        // filled button adds 0.1 to the loading progress and initializes in its own coroutine run
        // on this menu.
        for (int i = 0; i < Players.PlayersList.Length; i++)
        {
            if (i >= PlayersButtons.Length) break;
            PlayerItem pI = PlayersButtons[i].GetComponent<PlayerItem>();
            GameLoad.mainMenuLoadingProgress += 0.1f;
            StartCoroutine(pI.Initialize(Players.PlayersList[i]));
        }
    }

    /// <summary>
    /// Refreshes the menu player only when the active closeable window id changes, not on every
    /// frame.
    /// </summary>
    private void UpdatePlayerLooksLike()
    {
        if (lastActiveWindowId != InitializeTTT.currentCloseableId)
        {
            lastActiveWindowId = InitializeTTT.currentCloseableId;
            MainMenuPlayerControl.UpdateMe();
        }
    }

    void Update()
    {
        UpdatePlayerLooksLike();

        // The tips request is consumed only while the tips object is inactive; if tips are already
        // showing, the flag stays set and is checked again next frame.
        if (GameConstants.Settings.needShowTips)
        {
            if (!TipsG.activeSelf)
            {
                GameConstants.Settings.needShowTips = false;
                TipsG.SetActive(true);
            }
        }

        // Escape opens the quit dialog only when ExtensionCloseable.AmIActive reports the menu
        // itself as active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ExtensionCloseable.AmIActive(gameObject))
            {
                exitGameWindow.ShowQuitGameWindow();
            }
        }
    }

    public void ShowShop()
    {
        shopAppearable.Open();
    }

    public void ShowPopupText(string text)
    {
        PopupText.gameObject.SetActive(true);
        PopupText.text = text;
        // A new popup stops the previous animation so the text restarts from scale 0 and is not
        // hidden midway by the old coroutine.
        if (_textAnimation != null) StopCoroutine(_textAnimation);
        _textAnimation = StartCoroutine(TextAnimation());
    }

    protected Coroutine _textAnimation;

    #region Coroutines

    System.Collections.IEnumerator TextAnimation()
    {
        PopupText.color = new Color(1, 1, 1, 1);
        PopupText.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        Tween.ScaleTo(PopupText.gameObject, new Vector3(1f, 1f, 1f), scaleUpTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleUpTime);

        yield return new WaitForSeconds(scaleNoneTime);
        Tween.ScaleTo(PopupText.gameObject, new Vector3(0f, 0f, 1f), scaleDownTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleDownTime);
        PopupText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each tick runs the panel checks first and only then subtracts the delay. With a 2 s timer
    /// and a 0.5 s tick, the checks see 2, 1.5, 1 and 0.5 and keep the panel out; the fifth tick
    /// sees 0 and retracts it, about 2.5 s after opening.
    /// </summary>
    System.Collections.IEnumerator SlowUpdate()
    {
        while (true)
        {
            float delay = GameConstants.SlowUpdateTime;
            yield return new WaitForSeconds(delay);

            ShowGiftControl();
            ShowShareControl();

            if (showGiftPanelTime > 0)
            {
                showGiftPanelTime -= delay;
            }

            if (showSharePanelTime > 0)
            {
                showSharePanelTime -= delay;
            }
        }
    }
    #endregion

    /// <summary>
    /// Brings the gift window out only when its timer has run out, restarting the timer at 2 s; a
    /// call during an active showing is ignored.
    /// </summary>
    public void IWantSeeGiftWindow()
    {
        if (showGiftPanelTime <= 0)
        {
            showGiftPanelTime = defaultShowGiftPanelTime;

            OpenGiftWindow();
        }
    }

    public void IWantSeeShareWindow()
    {
        if (showSharePanelTime <= 0)
        {
            showSharePanelTime = defaultShowSharePanelTime;
            OpenShareWindow();
        }
    }

    /// <summary>
    /// While a menu gift is pending, the gift panel is pushed open on every tick regardless of the
    /// timer; otherwise it retracts once the timer reaches 0.
    /// </summary>
    void ShowGiftControl()
    {
        if (GameConstants.hasMainMenuGift == true)
        {
            OpenGiftWindow();
        }
        else
        {
            if (showGiftPanelTime > 0)
                return;

            CloseGiftWindow();
        }
    }

    /// <summary>
    /// The share panel has no pending-item override and retracts as soon as its timer is no longer
    /// positive.
    /// </summary>
    void ShowShareControl()
    {
        if (showSharePanelTime > 0)
        {
            return;
        }
        CloseShareWindow();
    }

    public void ShowShareWindow()
    {
        ShareWindow.ShowNow();
    }

    public void ShowAchievements()
    {
        achievementsAppearable.Open();
    }

    public void ShowSettings()
    {
        settingsAppearable.Open();
    }

    public void ShowChallenge()
    {
        Challenge.Instance.OnEnableCanvas();
        challengesAppearable.Open();
    }

    public void ShowLeaderboard()
    {
        leaderboardAppearable.Open();
    }

    public static bool ExperimentForceTutorial()
    {
        return GameConstants.experiment2ID == GameConstants.Experiment2.everyTutorial;
    }

    /// <summary>
    /// An unfinished tutorial blocks the game: the everyTutorial experiment group goes straight
    /// into it, and others get the start-tutorial prompt. Otherwise game data is cleared, the games
    /// counter increased and a collection forced before the Game scene loads synchronously.
    /// </summary>
    public void StartGame()
    {
        if (!GameConstants.Tutorial.isComplete)
        {
            if (ExperimentForceTutorial())
                TutorialStart();
            else
                StartTutorialWindow.SetActive(true);

            return;
        }

        GameConstants.ClearGameData();

        GameConstants.Statistics.GamesCntr++;

        System.GC.Collect();

        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
    }

    public void TutorialStart()
    {
        GameConstants.Tutorial.Clear();
        GameConstants.ClearGameData();
        // A false load-controller state makes a later OpenMainMenuWindow call reload the menu
        // scene.
        MainMenuLoadController.SetState(false);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Tutorial");
    }

    /// <summary>
    /// Skipping marks the tutorial complete before clearing data and loading the Game scene
    /// asynchronously.
    /// </summary>
    public void TutorialSkip()
    {
        Telemetry.UploadTutorialData(2, 0, 0, 0);
        GameConstants.Tutorial.isComplete = true;
        GameConstants.ClearGameData();
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game");
    }

    /// <summary>
    /// Each resource icon click shows an OK popup with its own localized text key.
    /// </summary>
    public void EnergyClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Energy_Click"));
    }

    public void KatanaClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Katana_Click"));
    }

    public void HelmetClick()
    {
        Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Main_Helmet_Click"));
    }
}
