/*
 * Runs a scripted tutorial level. Update scrolls the floor objects toward negative z, wraps each
 * one that passes GameConstants.Game.UnityScreenMin back to the top, and rebuilds its windows with
 * items, window enemies or money. Each frame it also starts the first step coroutine whose
 * completion flag in GameConstants.Tutorial is unset. The steps talk to floor generation through
 * shared request flags (createHelmet, createKatana, WFPotGenerate, ThingGenerate), which
 * RegenerateFloor reads and clears. They also share the time field with ChangeProgressBar and use
 * currentState to gate step starts. Step flags are saved after each step and read again by
 * ShowTutorialStep, so a run resumes at the first unfinished step.
 */
using AppodealAds.Unity.Api;
using System.Collections;
using System.Linq;
using ToTheTop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene controller for the tutorial. Start publishes it through the static Instance and loads the
/// JSON data that floor generation reads.
/// </summary>
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Phase marker. ShowTutorialStep starts a step only in Begin, and each step sets ProgressOn at
    /// its start and Begin only at its end. ChangeProgressBar moves ProgressOn or ProgressOff on to
    /// ProgressOff and then to EnemyOn.
    /// </summary>
    public enum State
    {
        Begin,
        Text,
        EnemyOn,
        EnemyOff,
        ProgressOn,
        ProgressOff
    }

    /// <summary>
    /// Assigned in Start, not Awake, so other objects reading it in their own Awake may still see
    /// null.
    /// </summary>
    public static Tutorial Instance;
    private GameObject[] Floors;
    private GameObject[] windows;
    /// <summary>
    /// Window sprite paths (opened, closed and plank variants) used by RegenerateWindow.
    /// </summary>
    private JsonClasses.WindowItems wndowItems;
    private JsonClasses.Players Players;
    /// <summary>
    /// Item definitions indexed by ActivateItem. Index 0 is used for money, 3 when createKatana is
    /// set and 4 when createHelmet is set.
    /// </summary>
    private JsonClasses.Items windowedItems;

    public GameObject ProgressBar;
    private SpriteRenderer sr;

    /// <summary>
    /// Gap in seconds between Step3's enemies, and the divisor that turns the time field into the
    /// progress bar's fill ratio.
    /// </summary>
    private const float nextTime = 1.5f;
    /// <summary>
    /// Countdown shared by ChangeProgressBar and by the steps that assign it without declaring a
    /// local. While the state is ProgressOn or ProgressOff, ChangeProgressBar also subtracts
    /// deltaTime from it every unpaused frame.
    /// </summary>
    private float time;
    public GameObject darkPanelLeft;
    public GameObject darkPanelRight;
    public GameObject pointerLeft;
    public GameObject pointLeft;
    public GameObject fingerLeft;
    public GameObject pointerRight;
    public GameObject pointRight;
    public GameObject fingerRight;
    public GameObject RedLine;
    private GameObject Item;

    public Text text;
    public GameObject AchievementsStart;

    public GameObject PauseWindow;

    public int TutorialMoney;
    public int TutorialBlood;

    Player player_script;

    /// <summary>
    /// Chooses which window of a regenerated floor gets the window enemy: left when true, right
    /// when false.
    /// </summary>
    private bool enemyInLeftSide = false;
    private int bricksCount = 0;
    /// <summary>
    /// Request for RegenerateFloor to put windowed enemy 0 into the next floor. ActivateEnemy
    /// clears it when it reads it.
    /// </summary>
    private bool WFPotGenerate = false;
    /// <summary>
    /// Request for windowed enemy 4, cleared the same way. Step12 sets it again whenever that enemy
    /// is gone.
    /// </summary>
    private bool ThingGenerate = false;
    private bool ACGenerate = false;
    /// <summary>
    /// Floors left before enemyInLeftSide falls back to false. RegenerateFloor decrements it once
    /// per rebuilt floor.
    /// </summary>
    private int FloorDelta = 0;
    private bool MoveToEnemyState = false;
    /// <summary>
    /// Armed by Step1. CheckControls clears it on the first press in the left half and sets
    /// IsClick.
    /// </summary>
    private bool WaitForLeftClick = false;
    private bool WaitForRightClick = false;
    private bool createHelmet = false;
    private bool createKatana = false;
    /// <summary>
    /// Set by CheckControls when an awaited side is pressed. Steps 1 and 2 poll it and reset it to
    /// false.
    /// </summary>
    private bool IsClick = false;
    /// <summary>
    /// Last enemy created by ActivateEnemy. Steps 5 and 6 wait on it, and Step6 reads its floor's
    /// position.
    /// </summary>
    private GameObject windowEnemy;
    private State currentState;
    private JsonClasses.Enemys windowedEnemys;
    /// <summary>
    /// Whether the Tutorial achievement was already completed when Step13 began. It gates the
    /// one-time effect and the interstitial in QuitTutorial.
    /// </summary>
    private bool tutorialAlreadyBeenPassed = false;
    /// <summary>
    /// Handle to the pending DelayedShow coroutine, so ShowPopup can stop a queued popup before it
    /// queues another.
    /// </summary>
    private Coroutine delayedShowCor;

    private float nextStep = 0f;
    /// <summary>
    /// When false, the next katana request spawns the Truckman prefab instead of a katana item.
    /// Step12 sets it true before asking for a katana, so the katana lands in the left window.
    /// </summary>
    private bool truckManCreated = false;
    /// <summary>
    /// When false, the next helmet request spawns the Scosser prefab instead of a helmet item.
    /// </summary>
    private bool scosserCreated = false;
    /// <summary>
    /// Makes the floor built right after a Truckman floor keep both windows hidden too.
    /// RegenerateFloor toggles it.
    /// </summary>
    private bool nextInactive = false;

    /// <summary>
    /// Parses Resources/JsonData/WindowEnemys into windowedEnemys. A null result is only logged, so
    /// a later ActivateEnemy would throw on the missing list.
    /// </summary>
    private void ReadWindowedEnemysData()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("JsonData/WindowEnemys");
        windowedEnemys = JsonUtility.FromJson<JsonClasses.Enemys>(textAsset.text);
        if (windowedEnemys == null)
        {
            Utils.LOG_ERROR("WindowedEnemys data is empty");
        }
    }
    private void ReadWindowItemsData()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("JsonData/WindowItems");
        wndowItems = JsonUtility.FromJson<JsonClasses.WindowItems>(textAsset.text);
        if (wndowItems == null)
        {
            Utils.LOG_ERROR("WindowItems data is empty");
        }
    }
    /// <summary>
    /// Besides parsing player data, this forces player 0 as active and copies its default speed
    /// into GameConstants.Speed.DEFAULT_SPEED, whatever the saved selection was.
    /// </summary>
    private void LoadPlayersData()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("JsonData/Players");
        Players = JsonUtility.FromJson<JsonClasses.Players>(textAsset.text);
        if (Players == null)
        {
            Utils.LOG_ERROR("Players data is empty");
        }

        GameConstants.ActivePlayer = 0;
        GameConstants.Player.Set(Players.PlayersList[GameConstants.ActivePlayer]);
        GameConstants.Speed.DEFAULT_SPEED = GameConstants.Player.DefaultSpeed;
    }

    private void Awake()
    {
        MainMenuLoadController.SetState(false);
    }
    // Use this for initialization
    void Start()
    {
        Instance = this;
        currentState = State.Begin;
        GameConstants.ClearGameData();
        // Step flags in GameConstants.Tutorial are not reset here. ShowTutorialStep resumes from
        // whatever step flags are set at that point.
        GameConstants.Tutorial.isEnemyOut = true;
        HideDarkPanels();
        Floors = GameObject.FindGameObjectsWithTag("Floor");
        windows = GameObject.FindGameObjectsWithTag("Window");
        ReadWindowItemsData();
        ReadWindowedEnemysData();
        ReadWindowedItemsData();
        LoadPlayersData();
        InitializeAllFloors();

        sr = ProgressBar.GetComponent<SpriteRenderer>();

        GameConstants.Tutorial.isDead = false;

    }

    /// <summary>
    /// Records the tutorial as finished only when the scene goes away while the player is not dead.
    /// A death leaves this to the reload path in ContinueTutorial.
    /// </summary>
    void OnDestroy()
    {
        if(!GameConstants.Tutorial.isDead)
        {
            GameConstants.Tutorial.Finish();
        }
    }

    /// <summary>
    /// Spawns the achievement effect prefab under AchievementsStart with the given image. The
    /// jingle plays only if InitializeTTT has an instance.
    /// </summary>
    public void ShowAchievementEffect(string imagePath)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart.transform) as GameObject;
        AchievementEffect ae = go.GetComponent<AchievementEffect>();
        ae.SetImagePath(imagePath);

        if (InitializeTTT.Instance != null)
        {
            InitializeTTT.PlaySound("Sounds/medals_jingle");
        }
    }

    /// <summary>
    /// Turns held mouse or touch input into the single scripted move a step is waiting for. Input
    /// is ignored while paused or while the pointer is in a 60-pixel square at the top-left corner,
    /// where y is measured up from the bottom of the screen.
    /// </summary>
    private void CheckControls()
    {
        if (GameConstants.Tutorial.isPaused)
        {
            return;
        }

        if (Input.mousePosition.x <= 60 && Input.mousePosition.y >= Screen.height - 60)
        {
            return;
        }

        // GetKey reports a held button, so a press that starts in the wrong half and slides across
        // the middle still counts once it reaches the awaited side. The awaited flag is cleared at
        // once, so the player moves only once.
        if (WaitForLeftClick && Input.GetKey(KeyCode.Mouse0))
        {
            if (Input.mousePosition.x < Screen.width / 2)
            {
                IsClick = true;
                WaitForLeftClick = false;
                MovePlayerToLeft();
            }
        }

        if (WaitForRightClick && Input.GetKey(KeyCode.Mouse0))
        {
            if (Input.mousePosition.x > Screen.width / 2)
            {
                IsClick = true;
                WaitForRightClick = false;
                MovePlayerToRight();
            }
        }
    }

    void MovePlayerToLeft()
    {
        if (player_script != null)
        {
            player_script.MovePlayerToLeft();
        }
    }

    void MovePlayerToRight()
    {
        if (player_script != null)
        {
            player_script.MovePlayerToRight();
        }
    }

    /// <summary>
    /// First step. The player is moved right, touch is disabled and the right half is dimmed with a
    /// pointer on the left. The step waits for the how-to-play window to close and then for a left
    /// press.
    /// </summary>
    IEnumerator Step1()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 1;

        GameConstants.Tutorial.isTouchDisabled = true;
        if (player_script != null)
        {
            player_script.MovePlayerToRight();
        }
        ShowDarkPanelInLeft(false);
        var continueTut = false;
        HowToPlayWindow.Open(() =>
        {
            continueTut = true;
        });
        while (!continueTut)
        {
            yield return null;
        }
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step1"), 0);
        WaitForLeftClick = true;
        // ShowText with delay 0 pauses the tutorial until its popup is acknowledged, so this loop
        // waits through that as well as through the click.
        while (GameConstants.Tutorial.isPaused || !IsClick)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GameConstants.Tutorial.isTouchDisabled = false;
        IsClick = false;
        HideDarkPanels();
        // The countdown below drops only while unpaused, so a pause stretches the 2-second wait
        // instead of eating into it.
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0);
        float time = 2f;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        currentState = State.Begin;
        GameConstants.Tutorial.isStep1Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    IEnumerator Step2()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 2;
        // Dims the left half and shows the right-hand pointer, the mirror of Step1, then waits for
        // a right press.
        ShowDarkPanelInLeft(true);
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step2"), 0);
        WaitForRightClick = true;
        while (GameConstants.Tutorial.isPaused || !IsClick)
        {
            yield return new WaitForEndOfFrame();
        }
        IsClick = false;
        HideDarkPanels();
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 1);
        float time = 1f;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        currentState = State.Begin;
        GameConstants.Tutorial.isStep2Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    /// <summary>
    /// Shows the step text after a 1-second delay, then creates three enemies spaced by nextTime
    /// (1.5 s) of unpaused time, and ends after 3.5 s more.
    /// </summary>
    IEnumerator Step3()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 3;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step3"), 1);
        float time = 1f;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0, 200);
        // This assigns the shared time field, not the local declared above. ChangeProgressBar may
        // also shorten this wait and redraw the bar from it.
        time = nextTime;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 1, 250);
        time = nextTime;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0, 300);
        time = 3.5f;
        while (time > 0)
        {
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        currentState = State.Begin;
        GameConstants.Tutorial.isStep3Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    /// <summary>
    /// Shows the red line and waits until GameConstants.Tutorial.isRedLine is set. Then it disables
    /// touch, dims both halves and waits 3 s of unpaused time.
    /// </summary>
    IEnumerator Step4()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 4;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step4"), 0);
        RedLine.SetActive(true);
        while (GameConstants.Tutorial.isPaused || !GameConstants.Tutorial.isRedLine)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GameConstants.Tutorial.isRedLine = false;
        GameConstants.Tutorial.isTouchDisabled = true;
        darkPanelLeft.SetActive(true);
        darkPanelRight.SetActive(true);
        HideText();
        float time = 3f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        currentState = State.Begin;
        GameConstants.Tutorial.isStep4Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    /// <summary>
    /// Asks floor generation for a windowed enemy on the left (WFPotGenerate), waits for it to
    /// exist, then shows text and creates two more enemies with a 0.5 s gap.
    /// </summary>
    IEnumerator Step5()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 5;
        enemyInLeftSide = true;
        WFPotGenerate = true;
        darkPanelLeft.SetActive(false);
        darkPanelRight.SetActive(false);
        GameConstants.Tutorial.isTouchDisabled = false;
        // Uses the shared time field, so ChangeProgressBar counts it down too. For example, if
        // both subtract 0.02 s in one frame, 4.5 lasts about half as long.
        time = 4.5f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        // windowEnemy is set only when a wrapped floor is rebuilt, so this waits for floor
        // scrolling to reach one.
        while (windowEnemy == null)
            yield return null;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step5"), 1);
        time = 2;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), enemyInLeftSide ? 1 : 0);
        time = 0.5f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), enemyInLeftSide ? 0 : 1);
        time = 1.0f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        HideText();
        currentState = State.Begin;
        GameConstants.Tutorial.isStep5Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    /// <summary>
    /// Makes sure a left window enemy exists, marks it with an arrow and waits for the player to
    /// pass that enemy's floor.
    /// </summary>
    IEnumerator Step6()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 6;
        // The windowed enemy is requested again only if none exists yet. The 3-second wait uses
        // WaitForSeconds and ignores the tutorial pause.
        if (windowEnemy == null)
        {
            enemyInLeftSide = true;
            WFPotGenerate = true;
            yield return new WaitForSeconds(3);
        }
        enemyInLeftSide = true;
        while (windowEnemy == null)
            yield return null;
        if (enemyInLeftSide)
            Instantiate(Resources.Load("Prefabs/Tutorial/ArrowLeft"), windowEnemy.transform);
        else
            Instantiate(Resources.Load("Prefabs/Tutorial/ArrowRight"), windowEnemy.transform);
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step6"), 1);
        // windowEnemy.transform.parent is the Enemy holder, its parent is the window and that
        // one's parent is the floor. The step goes on once the player's z is at least 0.5 past
        // that floor's z.
        while (GameConstants.Tutorial.isPaused || windowEnemy == null || player_script.transform.position.z < windowEnemy.transform.parent.parent.parent.position.z + 0.5f)
        {
            yield return new WaitForSeconds(0.2f);
        }
        HideText();
        yield return new WaitForSeconds(0.2f);
        EnemyManager.Instance.CreateEnemy(Utils.RandomRange(0, 2), 0);
        float time = 1f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= Time.deltaTime;
        }
        float totalTime = 2;
        float currTime = 0;
        // Each pass adds 0.2 s even while paused, so this lasts at least ten passes and goes on
        // until the tutorial is unpaused.
        while (GameConstants.Tutorial.isPaused || currTime < totalTime)
        {
            yield return new WaitForSeconds(0.2f);
            currTime += .2f;
        }
        StopCoroutine(Step6());
        currentState = State.Begin;
        GameConstants.Tutorial.isStep6Complete = true;
        SaveLoadData.SaveTutorialProgress();
    }

    /// <summary>
    /// Raises createHelmet so a helmet floor is generated, then shows the text and waits until the
    /// player has a helmet.
    /// </summary>
    IEnumerator Step7()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 7;
        float time = 1;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        createHelmet = true;
        time = 2;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step7"), 0);

        // If the helmet isn't picked up within 15 s of Time.time, createHelmet is raised again for
        // another floor. The inner loop checks every 0.01 s and breaks as soon as haveHelmet
        // becomes true.
        while (!GameConstants.Tutorial.haveHelmet)
        {
            float startTime = Time.time;
            float pauseLen = 15f;
            float secondsPassed = 0;

            while (secondsPassed < pauseLen)
            {
                if (!GameConstants.Tutorial.haveHelmet)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
            createHelmet = true;
        }
        HideText();
        GameConstants.Tutorial.isStep7Complete = true;
        CalculateAchievements.Calculate(string.Empty);
        currentState = State.Begin;
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }

    /// <summary>
    /// Treats the player as wearing a helmet, then keeps requesting a windowed enemy every 16 s
    /// until the helmet is lost.
    /// </summary>
    IEnumerator Step8()
    {
        currentState = State.ProgressOn;
        // Setting haveHelmet here means a run that resumes at this step starts with the helmet
        // state Step8 expects.
        GameConstants.Tutorial.haveHelmet = true;
        createHelmet = false;
        GameConstants.Tutorial.currentStep = 8;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step8"), 2);
        while (GameConstants.Tutorial.haveHelmet)
        {
            float startTime = Time.time;
            float pauseLen = 16;
            float secondsPassed = 0;
            WFPotGenerate = true;
            while (secondsPassed < pauseLen)
            {
                if (GameConstants.Tutorial.haveHelmet)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        // Counts the Destroy achievement only if its quantity is still 0, so a repeat run doesn't
        // add to it.
        if (CalculateAchievements.achievementsList.achievementsList.Any(x => x.ID == "Destroy" && x.Quantity == 0))
            CalculateAchievements.Calculate("Destroy");
        GameConstants.Achievements.FirstDestroy = true;
        HideText();
        
        // This wait uses the shared time field that ChangeProgressBar also drains.
        time = 1;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }

        GameConstants.Tutorial.isStep8Complete = true;
        currentState = State.Begin;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }
    /// <summary>
    /// Requests a helmet every 15 s until one is picked up, reusing the Step7 text with a 4-second
    /// delay. It then creates an enemy every 5 s until the helmet is lost.
    /// </summary>
    IEnumerator Step9()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 9;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step7"), 4);
        while (!GameConstants.Tutorial.haveHelmet)
        {
            float startTime = Time.time;
            float pauseLen = 15f;
            float secondsPassed = 0;
            createHelmet = true;

            while (secondsPassed < pauseLen)
            {
                if (!GameConstants.Tutorial.haveHelmet)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        time = 2;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step9"), 0);

        time = 1;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        while (GameConstants.Tutorial.haveHelmet)
        {
            float startTime = Time.time;
            float pauseLen = 5;
            float secondsPassed = 0;
            // One enemy is created per pass. The inner loop waits up to 5 s of Time.time and
            // leaves early if haveHelmet turns false, which ends the outer loop too.
            EnemyManager.Instance.CreateEnemy(1, Utils.RandomRange(0, 2), 300);
            while (secondsPassed < pauseLen)
            {
                if (GameConstants.Tutorial.haveHelmet)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        HideText();
        time = 1;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        GameConstants.Tutorial.isStep9Complete = true;
        currentState = State.Begin;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }

    /// <summary>
    /// Requests a katana every 30 s until one is picked up. On the first request truckManCreated is
    /// false, so RegenerateFloor spawns the Truckman floor instead of an item.
    /// </summary>
    IEnumerator Step10()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 10;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step10"), 4);
        while (!GameConstants.Tutorial.haveKatana)
        {
            float startTime = Time.time;
            float pauseLen = 30;
            float secondsPassed = 0;
            createKatana = true;

            while (secondsPassed < pauseLen)
            {
                if (!GameConstants.Tutorial.haveKatana)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        HideText();
        time = 1;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }

        GameConstants.Tutorial.isStep10Complete = true;
        currentState = State.Begin;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }

    /// <summary>
    /// Waits 3 s, then creates an enemy every 5 s while the katana is held. Losing it grants the
    /// Blood achievement if its quantity is still 0.
    /// </summary>
    IEnumerator Step11()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 11;
        time = 3;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step11"), 0);
        while (GameConstants.Tutorial.haveKatana)
        {
            float startTime = Time.time;
            float pauseLen = 5;
            float secondsPassed = 0;
            EnemyManager.Instance.CreateEnemy(2, Utils.RandomRange(0, 2), 300);
            while (secondsPassed < pauseLen)
            {
                if (GameConstants.Tutorial.haveKatana)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        if (CalculateAchievements.achievementsList.achievementsList.Any(x => x.ID == "Blood" && x.Quantity == 0))
            CalculateAchievements.Calculate("Blood");
        GameConstants.Achievements.FirstBlood = true;
        HideText();
        
        time = 1f;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        GameConstants.Tutorial.isStep11Complete = true;
        currentState = State.Begin;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }

    /// <summary>
    /// Keeps a katana on offer and refills windowed enemy 4 whenever the enemy named Tits is
    /// missing. The step finishes once the katana is lost.
    /// </summary>
    IEnumerator Step12()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 12;
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Step12"), 5);
        float zeroFloorPause = 4f;
        float oneFloorPause = 5f;
        float twoFloorsPause = 10f;
        while (!GameConstants.Tutorial.haveKatana)
        {
            float startTime = Time.time;
            // Each pass lasts 19 s of Time.time (15 + 4). That covers the fixed 4 s wait below
            // plus up to 15 s more for the pickup.
            float pauseLen = 15f + zeroFloorPause;
            float secondsPassed = 0;
            if (!GameConstants.Tutorial.haveKatana)
            {
                // Marking the Truckman as already created makes RegenerateFloor put this katana
                // straight into the left window.
                truckManCreated = true;
                createKatana = true;
            }

            yield return new WaitForSeconds(zeroFloorPause);

            // Waits until no enemy named Tits (or Tits(Clone)) exists, then requests a fresh one
            // in the right window.
            while (EnemyExist("Tits"))
            {
                yield return new WaitForSeconds(0.01f);
            }
            ThingGenerate = true;
            enemyInLeftSide = false;

            while (secondsPassed < pauseLen)
            {
                if (!GameConstants.Tutorial.haveKatana)
                {
                    secondsPassed = Time.time - startTime;
                    yield return new WaitForSeconds(0.01f);

                }
                else
                {
                    break;
                }
            }
        }
        // Whenever the enemy is missing, ThingGenerate is raised again. It is consumed only when a
        // floor wraps, so one request may cover several checks.
        while (GameConstants.Tutorial.haveKatana)
        {
            yield return new WaitForSeconds(0.01f);
            if (!EnemyExist("Tits"))
                ThingGenerate = true;
        }
        HideText();
        time = 3;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        GameConstants.Tutorial.isStep12Complete = true;
        currentState = State.Begin;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
    }
    /// <summary>
    /// Final step. It remembers whether the Tutorial achievement was already complete, shows the
    /// finish text and marks the tutorial complete. It reports an AppMetrica event and leaves
    /// through QuitTutorial.
    /// </summary>
    IEnumerator Step13()
    {
        currentState = State.ProgressOn;
        GameConstants.Tutorial.currentStep = 13;
        // Read before this step's CalculateAchievements.Calculate, so it reflects earlier runs
        // only. A first run gets the effect below, and only later runs get the interstitial in
        // QuitTutorial.
        tutorialAlreadyBeenPassed = CalculateAchievements.achievementsList.achievementsList.Any(x => x.ID == "Tutorial" && x.Params[0].Completed);

        time = 3;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        ShowText(LocalizationManager.GetLocalizedValue("Tutorial_Finish"), 0);

        if (!tutorialAlreadyBeenPassed)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart.transform) as GameObject;
            AchievementEffect ae = go.GetComponent<AchievementEffect>();
            ae.SetImagePath("Textures/Achievements/new/Tutorial");
        }
        GameConstants.Achievements.TutorialFinished = true;

        time = 5;
        while (time > 0)
        {
            yield return new WaitForEndOfFrame();
            if (!GameConstants.Tutorial.isPaused)
                time -= UnityEngine.Time.deltaTime;
        }
        currentState = State.ProgressOn;
        // With isComplete set, Update returns early from now on, so ShowTutorialStep won't restart
        // anything while the scene unloads.
        GameConstants.Tutorial.isComplete = true;
        CalculateAchievements.Calculate(string.Empty);
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();
        AppMetrica.Instance.ReportEvent("Tutorial finished");
        QuitTutorial();
    }
    /// <summary>
    /// Matches tagged Enemy objects by exact name or with Unity's (Clone) suffix. The whole array
    /// is scanned even after a match.
    /// </summary>
    bool EnemyExist(string enemyName)
    {
        GameObject[] allEnemies = GameObject.FindGameObjectsWithTag("Enemy");
        bool OurEnemyExist = false;
        foreach (GameObject item in allEnemies)
        {
            if (item.name == enemyName || item.name == enemyName + "(Clone)")
            {
                OurEnemyExist = true;
            }
        }
        return OurEnemyExist;
    }

    /// <summary>
    /// With delay 0 the tutorial pauses at once and unpauses when the popup is confirmed, before
    /// onOk runs. With a delay, any earlier queued popup is stopped and this one shows after delay
    /// seconds of WaitForSeconds time.
    /// </summary>
    void ShowPopup(string text, float delay = 0, System.Action onOk = null)
    {
        if (delay == 0)
        {
            GameConstants.Tutorial.isPaused = true;
            PopupOkWindow.ShowPopup(text, () =>
            {
                GameConstants.Tutorial.isPaused = false;
                if (onOk != null)
                    onOk();
            });
        }
        else
        {
            if (delayedShowCor != null)
            {
                StopCoroutine(delayedShowCor);
            }
            delayedShowCor = StartCoroutine(DelayedShow(() =>
            {
                GameConstants.Tutorial.isPaused = true;
                PopupOkWindow.ShowPopup(text, () =>
                {
                    GameConstants.Tutorial.isPaused = false;
                    if (onOk != null)
                        onOk();
                });
            }, delay));
        }
    }

    IEnumerator DelayedShow(System.Action show, float delay)
    {
        yield return new WaitForSeconds(delay);
        show();
    }

    /// <summary>
    /// Called every unpaused frame. It picks the first step whose flag is clear and starts it only
    /// in state Begin. Each step sets ProgressOn on its first line and Begin only at its end, so
    /// steps run one at a time and in order.
    /// </summary>
    private void ShowTutorialStep()
    {
        if (!GameConstants.Tutorial.isStep1Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step1());
            }
        }
        else if (!GameConstants.Tutorial.isStep2Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step2());
            }
        }
        else if (!GameConstants.Tutorial.isStep3Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step3());
            }
        }
        else if (!GameConstants.Tutorial.isStep4Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step4());
            }
        }
        else if (!GameConstants.Tutorial.isStep5Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step5());
            }
        }
        else if (!GameConstants.Tutorial.isStep6Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step6());
            }
        }
        else if (!GameConstants.Tutorial.isStep7Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step7());
            }
        }
        else if (!GameConstants.Tutorial.isStep8Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step8());
            }
        }
        else if (!GameConstants.Tutorial.isStep9Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step9());
            }
        }
        else if (!GameConstants.Tutorial.isStep10Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step10());
            }
        }
        else if (!GameConstants.Tutorial.isStep11Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step11());
            }
        }
        else if (!GameConstants.Tutorial.isStep12Complete)
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step12());
            }
        }
        else
        {
            if (currentState == State.Begin)
            {
                StartCoroutine(Step13());
            }
        }
    }



    /// <summary>
    /// Shows the tutorial achievement effect and holds the state at EnemyOff for 2 seconds before
    /// switching it to EnemyOn.
    /// </summary>
    IEnumerator TutorialFinished()
    {
        currentState = State.EnemyOff;
        GameObject go = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), AchievementsStart.transform) as GameObject;
        AchievementEffect ae = go.GetComponent<AchievementEffect>();
        ae.SetImagePath("Textures/Achievements/new/Tutorial");
        yield return new WaitForSeconds(2);
        currentState = State.EnemyOn;
    }


    private Vector3 myNewPos;

    /// <summary>
    /// The flag says which side is dimmed, so the pointer set shown is the opposite one. For
    /// example, true activates only the right pointer, point and finger.
    /// </summary>
    void ShowPointerInLeft(bool inLeft)
    {
        pointerLeft.SetActive(!inLeft);
        pointLeft.SetActive(!inLeft);
        fingerLeft.SetActive(!inLeft);

        pointerRight.SetActive(inLeft);
        pointRight.SetActive(inLeft);
        fingerRight.SetActive(inLeft);
    }

    /// <summary>
    /// true dims the left half and points right, false dims the right half and points left.
    /// </summary>
    void ShowDarkPanelInLeft(bool inLeft)
    {
        darkPanelLeft.SetActive(inLeft);
        darkPanelRight.SetActive(!inLeft);
        ShowPointerInLeft(inLeft);
    }
    void HidePointers()
    {
        pointerLeft.SetActive(false);
        pointLeft.SetActive(false);
        fingerLeft.SetActive(false);

        pointerRight.SetActive(false);
        pointRight.SetActive(false);
        fingerRight.SetActive(false);

        HideText();
    }
    void HideDarkPanels()
    {
        darkPanelLeft.SetActive(false);
        darkPanelRight.SetActive(false);

        HidePointers();
        HideText();
    }

    /// <summary>
    /// Always goes through a pausing popup. The label is blanked first and filled with msg only
    /// after the popup is confirmed. A nonzero delay is waited out with WaitForSeconds before any
    /// of this.
    /// </summary>
    void ShowText(string msg, float delay = 1)
    {
        if (delay == 0)
        {
            text.text = string.Empty;

            ShowPopup(msg, 0, () =>
            {
                text.transform.gameObject.SetActive(true);
                text.text = msg;
            });
        }
        else
        {
            delayedShowCor = StartCoroutine(DelayedShow(() =>
            {
                text.text = string.Empty;

                ShowPopup(msg, 0, () =>
                {
                    text.transform.gameObject.SetActive(true);
                    text.text = msg;
                });
            }, delay));
        }
    }

    void HideText()
    {
        text.transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drains the shared time field and draws it on the bar. It does nothing in any state other
    /// than ProgressOn or ProgressOff, or when time is exactly 0. Reaching 0 clamps time and sets
    /// the state to EnemyOn.
    /// </summary>
    void ChangeProgressBar()
    {
        if (time == 0 || currentState != State.ProgressOn && currentState != State.ProgressOff)
        {
            return;
        }
        currentState = State.ProgressOff;
        time -= UnityEngine.Time.deltaTime;
        if (time <= 0)
        {
            time = 0;
            currentState = State.EnemyOn;
        }
        // Fill ratio against nextTime. For example, time 0.75 gives 0.5, which is yellow at half
        // width. Values above 1.5 give a ratio over 1, which draws green and wider than full.
        float lerp = time / nextTime;
        if (lerp >= 0.66f)
        {
            sr.color = Color.green;
        }
        else if (lerp >= 0.33f)
        {
            sr.color = Color.yellow;
        }
        else
        {
            sr.color = Color.red;
        }
        ProgressBar.transform.localScale = new Vector3(lerp, 1, 1);
    }

    /// <summary>
    /// Resets every Window-tagged object to a closed, empty window with a closed interior before
    /// the first frame.
    /// </summary>
    private void InitializeAllFloors()
    {
        foreach (GameObject window in windows)
        {
            HideAllChildObjects(window);
            RegenerateWindow(window, false);
            RegenerateInterior(window, false);
        }
    }

    void Update()
    {
        // Total time grows even while paused or after completion. QuitTutorial sends it as whole
        // seconds.
        GameConstants.Tutorial.totalTime += Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.Escape) && !GameConstants.Tutorial.isComplete)
        {
            PauseClick();
        }
        if (GameConstants.Tutorial.isComplete || GameConstants.Tutorial.isPaused)
            return;

        // The player is found lazily by tag, so the steps and CheckControls skip player moves
        // until it exists.
        if (player_script == null)
        {
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            if (go != null)
                player_script = go.GetComponent<Player>();
        }

        ChangeProgressBar();
        ShowTutorialStep();

        CheckControls();

        nextStep = Utils.GetNextStep();

        // Each floor moves back along z by nextStep. A floor that passes UnityScreenMin is placed
        // at z 3 plus the overshoot and rebuilt, so spacing is kept. For example, passing the
        // minimum by 0.1 puts it at z 2.9.
        for (int i = 0; i < Floors.Length; i++)
        {
            GameObject Floor = Floors[i];
            myNewPos = Floor.transform.position + nextStep * Vector3.back;
            myNewPos.z = Utils.RoundToNearestPixel(myNewPos.z);
            Floor.transform.position = Floor.transform.position + nextStep * Vector3.back;
            if (Floor.transform.position.z < GameConstants.Game.UnityScreenMin)
            {
                Floor.transform.position = new Vector3(0, 0, 3 + (Floor.transform.position.z - GameConstants.Game.UnityScreenMin));
                RegenerateFloor(Floors[i]);
            }
        }
    }

    /// <summary>
    /// An opened window shows the opened sprite only. A closed one shows the closed sprite and may
    /// show one random plank, which is hidden first when it sits under another group.
    /// </summary>
    private void RegenerateWindow(GameObject window, bool isWindowOpened)
    {
        if (isWindowOpened)
        {
            Utils.ActivateItem(window, wndowItems.openedWindow.Path);
        }
        else
        {
            Utils.ActivateItem(window, wndowItems.closedWindow.Path);
            string randPlankPath = wndowItems.closedWindow.plankList[Utils.RandomRange(0, wndowItems.closedWindow.plankList.Length)].Path;
            Transform parent = window.transform.Find(randPlankPath).parent;
            // When the chosen plank's parent is not the floor, all of that parent's children are
            // switched off before the plank may be switched back on.
            bool isAnotherWindow = window.transform.parent != parent;
            if (isAnotherWindow)
            {
                for (int i = 0; i < parent.childCount; i++)
                {
                    parent.GetChild(i).gameObject.SetActive(false);
                }
            }
            // A plank appears only if the window has an Enemy holder with nothing in it, and
            // IsPlankPossible passes, which is 30 of the 100 values from Random.Range(0, 100).
            if (window.transform.Find("Enemy") != null && window.transform.Find("Enemy").childCount == 0 && IsPlankPossible())
            {
                Utils.ActivateItem(window, randPlankPath);
            }
        }
    }

    private bool IsPlankPossible()
    {
        return UnityEngine.Random.Range(0, 100) < 30;
    }

    /// <summary>
    /// Serves at most one pending request per call, in the order WFPotGenerate, ThingGenerate, then
    /// ACGenerate (only while FloorDelta is 0). The flag is cleared before the Enemy holder is
    /// looked up, so if the holder is missing the request is dropped and false is returned.
    /// </summary>
    private bool ActivateEnemy(GameObject Parent)
    {
        if (WFPotGenerate)
        {
            WFPotGenerate = false;
            JsonClasses.EnemyParam enemyParam = windowedEnemys.enemysList[0];
            Transform enemyParent = Parent.transform.Find("Enemy");
            if (enemyParent != null)
            {
                enemyParent.gameObject.SetActive(true);
                windowEnemy = Instantiate(Resources.Load(enemyParam.PrefabPath), enemyParent) as GameObject;
                windowEnemy.name = enemyParam.ID;
                Enemy en = windowEnemy.GetComponent<Enemy>();
                if (en != null) en.Initialize(enemyParam);
                return true;
            }
        }
        else if (ThingGenerate)
        {
            ThingGenerate = false;
            JsonClasses.EnemyParam enemyParam = windowedEnemys.enemysList[4];
            Transform enemyParent = Parent.transform.Find("Enemy");
            if (enemyParent != null)
            {
                enemyParent.gameObject.SetActive(true);
                windowEnemy = Instantiate(Resources.Load(enemyParam.PrefabPath), enemyParent) as GameObject;
                windowEnemy.name = enemyParam.ID;
                Enemy en = windowEnemy.GetComponent<Enemy>();
                if (en != null) en.Initialize(enemyParam);
                return true;
            }
        }
        else if (ACGenerate && FloorDelta == 0)
        {
            ACGenerate = false;
            JsonClasses.EnemyParam enemyParam = windowedEnemys.enemysList[2];
            Transform enemyParent = Parent.transform.Find("Enemy");
            if (enemyParent != null)
            {
                enemyParent.gameObject.SetActive(true);
                windowEnemy = Instantiate(Resources.Load(enemyParam.PrefabPath), enemyParent) as GameObject;
                windowEnemy.name = enemyParam.ID;
                Enemy en = windowEnemy.GetComponent<Enemy>();
                if (en != null) en.Initialize(enemyParam);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Attaches the Truckman prefab to the floor and always reports success.
    /// </summary>
    private bool IsTruckManFloor(GameObject activeFloor)
    {
        GameObject truckManPref = Instantiate(Resources.Load("Prefabs/TruckMan/Truckman1"), activeFloor.transform) as GameObject;
        truckManPref.name = "Truckman";
        return true;
    }
    private bool IsScosserFloor(GameObject activeFloor)
    {
        GameObject scosserPref = Instantiate(Resources.Load("Prefabs/Scosser/Scosser1"), activeFloor.transform) as GameObject;
        scosserPref.name = "Scosser";
        return true;
    }
    private void HideTruckMan(GameObject activeFloor)
    {
        Transform t = activeFloor.transform.Find("TruckMan");
        if (t != null)
        {
            Destroy(t.gameObject);
        }
    }
    private void HideScosser(GameObject activeFloor)
    {
        Transform t = activeFloor.transform.Find("Scosser");
        if (t != null)
        {
            Destroy(t.gameObject);
        }
    }

    #region New Digging

    /// <summary>
    /// Rebuilds a floor that has wrapped to the top. It clears both windows, handles an item
    /// request, adds a windowed enemy if one is pending, may add money and then sets the window and
    /// interior sprites. A Truckman floor and the floor after it keep both windows hidden.
    /// </summary>
    private void RegenerateFloor(GameObject activeFloor)
    {
        GameObject leftWindow = activeFloor.transform.Find("LeftWindow").gameObject;
        GameObject rightWindow = activeFloor.transform.Find("RightWindow").gameObject;
        leftWindow.SetActive(true);
        rightWindow.SetActive(true);

        HideTruckMan(activeFloor);
        HideScosser(activeFloor);

        HideAllChildObjects(leftWindow);
        HideAllChildObjects(rightWindow);

        bool isTruckManWindow = false;

        if (FloorDelta > 0)
        {
            FloorDelta--;
            if (FloorDelta <= 0) enemyInLeftSide = false;
        }
        #region Items generation
        int randomItemId = -1;
        // A helmet request takes priority over a katana request when both are set.
        if (createHelmet)
            randomItemId = 4;
        else if (createKatana)
            randomItemId = 3;

        bool isItemLeftWindow = Utils.RandomBool();

        bool itemLeftWindow = false;
        bool itemRightWindow = false;

        if (randomItemId == 3)
        {
            if (!truckManCreated)
            {
                truckManCreated = IsTruckManFloor(activeFloor);
                isTruckManWindow = true;
                createKatana = false;
            }
            else
            {
                itemLeftWindow = ActivateItem(leftWindow, randomItemId);
            }
        }
        else if (randomItemId == 4)
        {
            if (!scosserCreated)
            {
                scosserCreated = IsScosserFloor(activeFloor);
                createHelmet = false;
                // A Scosser floor marks both windows as taken. No enemy or money is added, and
                // both windows are drawn opened.
                if (scosserCreated)
                {
                    itemLeftWindow = true;
                    itemRightWindow = true;
                }
            }
            else
            {
                itemLeftWindow = randomItemId != -1 && isItemLeftWindow ? ActivateItem(leftWindow, randomItemId) : false;
                itemRightWindow = randomItemId != -1 && !isItemLeftWindow ? ActivateItem(rightWindow, randomItemId) : false;
            }
        }


        if (itemLeftWindow || itemRightWindow)
        {
            if (createHelmet)
                createHelmet = false;
            if (createKatana)
                createKatana = false;
        }
        #endregion
        #region Enemy generation
        bool enemyInWindow = false;

        // Only the left item flag is checked. For example, a helmet placed in the right window
        // still lets a window enemy be placed.
        if (!itemLeftWindow)
            enemyInWindow = ActivateEnemy(enemyInLeftSide ? leftWindow : rightWindow);
        #endregion
        #region Money generation
        int randomMoneyID = 0;
        // Money needs three RandomBool results in a row to be true, which is 1 in 8 per window if
        // each is a fair coin. It also needs no window enemy on the floor and canSpawnMoney to
        // hold.
        if (!itemLeftWindow && !enemyInWindow && canSpawnMoney)
            if (Utils.RandomBool() && Utils.RandomBool() && Utils.RandomBool())
            {
                itemLeftWindow = ActivateItem(leftWindow, randomMoneyID);
                randomItemId = randomMoneyID;
            }

        if (!itemRightWindow && !enemyInWindow && canSpawnMoney)
            if (Utils.RandomBool() && Utils.RandomBool() && Utils.RandomBool())
            {
                itemRightWindow = ActivateItem(rightWindow, randomMoneyID);
                randomItemId = randomMoneyID;
            }
        #endregion

        bool isLeftWindowOpened = (enemyInWindow && enemyInLeftSide) || itemLeftWindow;
        bool isRightWindowOpened = (enemyInWindow && !enemyInLeftSide) || itemRightWindow;
        RegenerateWindow(leftWindow, isLeftWindowOpened);
        RegenerateWindow(rightWindow, isRightWindowOpened);
        RegenerateInterior(leftWindow, isLeftWindowOpened);
        RegenerateInterior(rightWindow, isRightWindowOpened);

        // Traced: a Truckman floor hides both windows and sets nextInactive. The next rebuilt
        // floor sees nextInactive, hides its windows as well and clears it. That gives exactly two
        // windowless floors.
        if (isTruckManWindow || nextInactive)
        {
            leftWindow.SetActive(false);
            rightWindow.SetActive(false);
            if (!nextInactive)
                nextInactive = true;
            else
                nextInactive = false;
        }
    }

    /// <summary>
    /// Money spawns only after Step2 is complete and while fewer than getMoneyCountMax money items
    /// have been created. ActivateItem raises that count.
    /// </summary>
    bool canSpawnMoney
    {
        get
        {
            return GameConstants.Tutorial.getMoneyCount < GameConstants.Tutorial.getMoneyCountMax && GameConstants.Tutorial.isStep2Complete;
        }
    }

    /// <summary>
    /// Creates the indexed item under the window's Enemy holder and returns true, or returns false
    /// for index -1. It bumps the katana and helmet counters by ID, and money uses its first
    /// possibility's prefab.
    /// </summary>
    private bool ActivateItem(GameObject Parent, int index)
    {
        if (index == -1)
        {
            return false;
        }
        if (windowedItems.itemsList[index].ID.Equals("Katana")) GameConstants.KatanaGenerated++;
        if (windowedItems.itemsList[index].ID.Equals("Helmet")) GameConstants.HelmetGenerated++;
        if (windowedItems.itemsList[index].ID.Equals("Money"))
        {
            windowedItems.itemsList[index].Money = windowedItems.itemsList[index].Money;
        }

        Transform itemParent = Parent.transform.Find("Enemy");
        itemParent.gameObject.SetActive(true);

        if (windowedItems.itemsList[index].ID.Equals("Money"))
        {
            Item = Instantiate(Resources.Load(windowedItems.itemsList[index].possibilities[0].PrefabPath), itemParent) as GameObject;
            GameConstants.Tutorial.getMoneyCount++;
        }
        else
        {
            Item = Instantiate(Resources.Load(windowedItems.itemsList[index].PrefabPath), itemParent) as GameObject;
        }

        Item.GetComponent<Item>().Initialize(windowedItems.itemsList[index]);

        return true;
    }

    private void ReadWindowedItemsData()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("JsonData/WindowedItems");
        windowedItems = JsonUtility.FromJson<JsonClasses.Items>(textAsset.text);

        if (windowedItems == null)
        {
            Utils.LOG_ERROR("WindowedItems data is empty");
        }
    }

    /// <summary>
    /// Switches off the whole subtree depth-first, then destroys whatever sits under the direct
    /// Enemy child. Destroy takes effect at the end of the frame, so those objects still exist for
    /// the rest of this one.
    /// </summary>
    private void HideAllChildObjects(GameObject obj)
    {
        foreach (Transform child in obj.transform)
        {
            HideAllChildObjects(child.gameObject);
            child.gameObject.SetActive(false);
        }
        Transform enemyParent = obj.transform.Find("Enemy");
        if (enemyParent != null)
        {
            foreach (Transform child in enemyParent)
            {
                Destroy(child.gameObject);
            }
        }
    }
    #region InteriorComputero
    private void RegenerateInterior(GameObject window, bool isWindowOpened)
    {
        // Scales interiors against a 270-pixel reference. For example, a 1080-pixel-wide screen
        // gives 0.25.
        float rate = 270f / Screen.width;
        if (isWindowOpened)
        {
            // One random index picks both the Interior and InteriorChunk sprites, so the open
            // arrays are read in step and need at least the same length.
            int interiorID = Utils.RandomRange(0, GameConstants.Interior.interiorsOpen.Length);
            Transform interior = window.transform.Find("Interior");
            interior.localScale = new Vector3(rate, rate, rate);
            interior.gameObject.SetActive(true);
            SpriteRenderer sr = interior.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = GameConstants.Interior.interiorsOpen[interiorID];
            }

            interior = window.transform.Find("InteriorChunk");
            interior.localScale = new Vector3(rate, rate, rate);
            interior.gameObject.SetActive(true);
            sr = interior.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = GameConstants.Interior.interiorsOpen_Chunk[interiorID];
            }
        }
        else
        {
            Transform interior = window.transform.Find("Interior");
            interior.localScale = new Vector3(rate, rate, rate);
            interior.gameObject.SetActive(true);
            SpriteRenderer sr = interior.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = GameConstants.Interior.interiorsClosed[Utils.RandomRange(0, GameConstants.Interior.interiorsClosed.Length)];
            }
            window.transform.Find("InteriorChunk").gameObject.SetActive(false);
        }
    }
    #endregion InteriorComputero
    #endregion New Digging

    #region Pause

    /// <summary>
    /// Ignored while the death screen is showing. Otherwise it sets the pause flag, which stops the
    /// steps' countdowns and Update's scrolling, and opens the pause window.
    /// </summary>
    public void PauseClick()
    {
        if (DeadUI.Instance.canvas.isActiveAndEnabled)
        {
            return;
        }
        GameConstants.Tutorial.isPaused = true;
        PauseWindowOpen();
    }

    private void PauseWindowOpen()
    {
        PauseWindow.SetActive(true);
        PauseWindow.GetComponent<OpenableWindow>().OpenMe();
    }

    private void PauseWindowClose()
    {
        PauseWindow.GetComponent<OpenableWindow>().CloseMe(OnClose);
    }

    // action to be performed onclose
    private void OnClose()
    {
        DeactivateWindow();
    }

    // function to close
    private void DeactivateWindow()
    {
        if (PauseWindow != null)
        {
            PauseWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the pause window and leaves for the main menu. QuitTutorial saves progress before the
    /// scene changes.
    /// </summary>
    public void Dead()
    {
        PauseWindowClose();
        QuitTutorial();
    }

    public void Continue()
    {
        PauseWindowClose();
        ContinueTutorial();
    }

    /// <summary>
    /// Saves, sends telemetry (state 1 when leaving from step 13, otherwise 3) and returns to the
    /// main menu. It leaves the tutorial paused so Update stops scrolling and running steps in the
    /// meantime.
    /// </summary>
    public void QuitTutorial()
    {
        GameConstants.Tutorial.onTheWayFromTutorialToMainMenu = true;

        currentState = State.Begin;
        SaveLoadData.SaveTutorialProgress();
        SaveLoadData.SaveData();

        int tutorialState = 3;
        if (GameConstants.Tutorial.currentStep == 13)
            tutorialState = 1;

        Telemetry.UploadTutorialData(tutorialState, GameConstants.Tutorial.currentStep, (int)GameConstants.Tutorial.totalTime, GameConstants.Tutorial.deadCntd);

        Telemetry.SendGameStats(GameStatistics.GameStatsJson());
        GameConstants.Achievements.Clear();

        // Only a replay of an already completed tutorial may show an interstitial. When one is
        // shown, the main menu loads in its onFinish callback, not straight away.
        if(tutorialAlreadyBeenPassed)
        {
            Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "Interstitial", "AfterTutorial");
            if (Appodeal.canShow(Appodeal.INTERSTITIAL))
            {
                Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "Interstitial", "AfterTutorial");
                Appodeal.show(Appodeal.INTERSTITIAL);
                InterstitialCallback intCallback = new InterstitialCallback(
                    onFinish: () =>
                    {
                        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "Interstitial", "AfterTutorial");
                        LoadingWindow.LoadScene("MainMenu");
                    },
                    onClosed: () => { },
                    onBegin: () =>
                    {
                        Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "Interstitial", "AfterTutorial");
                    },
                    onLoad: () => { }
               );
                Appodeal.setInterstitialCallbacks(intCallback);
            }
            else
            {
                LoadingWindow.LoadScene("MainMenu");
            }
        }
        else
        {
            LoadingWindow.LoadScene("MainMenu");
        }

        GameConstants.Tutorial.isPaused = true;
    }
    
    /// <summary>
    /// After a death the tutorial scene is reloaded, and the new instance resumes from the saved
    /// step flags. Otherwise the pause flag is just cleared.
    /// </summary>
    public void ContinueTutorial()
    {
        if(GameConstants.Tutorial.isDead)
        {
            SceneManager.LoadScene("Tutorial");
        }
        GameConstants.Tutorial.isPaused = false;

    }

    #endregion
}
