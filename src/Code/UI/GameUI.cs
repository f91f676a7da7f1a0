/*
 * Runs the in-game HUD. It shows floor, score, money, item counts and fill sliders, reveals item
 * panels as they become enabled, animates bonus text and effect prefabs, and handles pause,
 * continue and death. Callers ask for a refresh with UpdateData, which only sets a static flag;
 * LateUpdate then copies the GameConstants values into the labels once in that frame. Awake
 * registers a single Instance, starts periodic garbage collection and shows a loading stub until
 * the frame rate holds steady. Pause and game-over state both live in GameConstants.isGameOver,
 * which the pause button, the stub and GameOver all read or write.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameUI : MonoBehaviour
{
	public Text BonusBox;
	public Text Floor;
	public Text Score;
	public Text Money;
	public Text Katana;
	public Text Helmet;
	public Text Energy;
	public Text AlienBlood;
	public GameObject DebugGo;
	public GameObject PauseWindow;
	public Button godModeOff;

    //Debug
    public Text D_FPS;
    public Text D_Shield;
    public Text D_Energy;
    public Text D_Fall;
    public Text D_Money;
	
	public Image progressBar;
	/// <summary>
	/// Floor number last shown. A change from it pulses the floor label's parent.
	/// </summary>
	private int lastFloor;
	
    public GameObject KatanaGo;
    public GameObject HelmetGo;
    public GameObject EnergyGo;
    public GameObject background;
    public GameObject starsKeeper;
    public GameObject coinsKeeper;
    /// <summary>
    /// Vertical anchored positions for the item panels. A panel starts at StartPos, and each panel
    /// already shown adds its own negative offset, so panels stack downward in the order they
    /// appear.
    /// </summary>
    private const float StartPos = -120f;
    private const float KatanaGoHeight = -115f;
    private const float HelmetGoHeight = -110f;
    private const float EnergyGoHeight = -105f;
    /// <summary>
    /// Set once a panel is revealed and never cleared here, so each panel is positioned only the
    /// first time it appears.
    /// </summary>
    private bool IsKatanaShowed = false;
    private bool IsHelmetShowed = false;
    private bool IsEnergyShowed = false;

    /// <summary>
    /// Static, so every GameUI shares it. UpdateData sets it and UpdateDataItself clears it, so
    /// many requests in one frame cause one refresh.
    /// </summary>
    private static bool HaveToUpdateDataOnTheFrame = false;

    public VerticalLayoutGroup leftPanelLayout;
    public ContentSizeFitter leftPanelFitter;

    public GameObject fpsGo;
    public Text fpsLabel;

	[Space]
	public Slider helmetSlider, katanaSlider, energySlider;

    public static GameUI Instance { get; private set; }
    public GameObject benchMark;
    public Text bencharkTime;

    public GameObject stubWhenLoad;
    public GameObject rollingLoad;

    /// <summary>
    /// Kept so OnDestroy can stop CollectorRoutine.
    /// </summary>
    Coroutine garbageCollector;

    /// <summary>
    /// Smoothed frame time for the debug FPS label, carried across frames.
    /// </summary>
    private float deltaTime;

    /// <summary>
    /// Runs for the component's lifetime and forces a full garbage collection every 10 seconds.
    /// </summary>
    IEnumerator CollectorRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(10f);
            GC.Collect();
        }
    }

    void Awake()
    {
        GC.Collect();
        garbageCollector = StartCoroutine(CollectorRoutine());

        BrokenTits.LoadAll();
        // The first GameUI becomes Instance and any later one destroys its own GameObject. Destroy
        // takes effect at the end of the frame, so the rest of Awake still runs on that object.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        // Requests the first refresh and reveals panels that are already enabled before any frame
        // is drawn.
        UpdateData();
        ShowAllowedItems();

        MainMenuLoadController.SetState(false);

        // When the performance settings turn the UI off, this HUD and the death screen are both
        // removed, so DeadUI.Instance must already exist here.
        if(!GameConstants.PerformanceSettings.ShowUI)
        {
            Destroy(gameObject);
            Destroy(DeadUI.Instance.gameObject);
        }

        OnLoadDeleteStub();
    }

    void OnDestroy()
    {
        if(garbageCollector != null)
            StopCoroutine(garbageCollector);
    }

	void OnLoadDeleteStub()
    {
        StartCoroutine(DeleteStubOnLoad());
    }

    /// <summary>
    /// Holds the game paused behind the loading stub until the frame rate has stayed at 30 FPS or
    /// more for 0.5 s in a row, or until 3 s have passed. Example: a frame at 20 FPS at 1.2 s
    /// restarts the window, so the stub lifts no earlier than 1.7 s.
    /// </summary>
    IEnumerator DeleteStubOnLoad()
    {

        // Waits one frame so the stub is drawn before measuring starts.
        yield return null;
        // Saved so the stub leaves the pause or game-over state as it found it.
        bool lastState = GameConstants.isGameOver;
        GameConstants.isGameOver = true;
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float bestTime = 0.5f;

        float statEstimateTime = Time.time;
        float deltaEstimateTime =  Time.time - statEstimateTime;

        float maxTime = 3;
        float currentFps = 1f / Time.deltaTime;
        float goodFps = 50;

        Coroutine loadRoutine = StartCoroutine(RollLoad());

        while (deltaTime < maxTime)
        {
            deltaTime = Time.time - startTime;
            deltaEstimateTime = Time.time - statEstimateTime;
            currentFps = 1f / Time.deltaTime;

            // Any frame under 30 FPS restarts the steady-window clock.
            if (currentFps < 30)
                statEstimateTime = Time.time;

            if (deltaEstimateTime >= bestTime)
                break;

            yield return null;
            // Set again after each yield, so the game stays paused while the stub is up even if
            // other code cleared the flag.
            GameConstants.isGameOver = true;
        }

        StopCoroutine(loadRoutine);
        GameConstants.isGameOver = lastState;
        stubWhenLoad.SetActive(false);
    }

    /// <summary>
    /// Spins the loading icon 10 degrees clockwise each frame, so its speed follows the frame rate.
    /// </summary>
    IEnumerator RollLoad()
    {
        while(true)
        {
            rollingLoad.transform.Rotate(new Vector3(0, 0, -10));
            yield return null;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Telemetry records the scene only once the tutorial is complete.
        if (GameConstants.Tutorial.isComplete)
        {
            Telemetry.OpenScene("Game");
        }

		if(!GameConstants.HowToPlayBeenShowed)
		{
            HowToPlayWindow.Open();
		}
    }

    /// <summary>
    /// Each slider shows count divided by slot capacity. Helmet and katana capacity include the
    /// achievement bonus, energy does not. Example: 2 helmets with slot 3 plus bonus 1 gives 0.5. A
    /// capacity of zero divides by 1 instead.
    /// </summary>
    void FillSliders()
	{
		float max = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
		helmetSlider.value = (float)GameConstants.Helmet / (max == 0 ? 1f : max);
		
        max = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
		katanaSlider.value = (float)GameConstants.Katana / (max == 0 ? 1f : max);
		
        max = GameConstants.EnergySlot;
        energySlider.value = (float)GameConstants.Energy / (max == 0 ? 1f : max);
	}


    /// <summary>
    /// Called from Awake and every FixedUpdate. It reveals each newly enabled item panel once and
    /// places it below the panels already shown. Example: katana first sits at -120; helmet next
    /// sits at -120 - 115 = -235; energy last sits at -345.
    /// </summary>
    void ShowAllowedItems()
    {
        // Without a background the panels are left untouched.
        if (background == null) { return; }
        bool isPlacingFault = true;
        bool toRedraw = false;

        if (GameConstants.isKatanaEnabled && !IsKatanaShowed)
        {
            isPlacingFault = false;
            KatanaGo.SetActive(true);
            IsKatanaShowed = true;
            KatanaGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(KatanaGo.GetComponent<RectTransform>().anchoredPosition.x,
                StartPos + (IsHelmetShowed ? HelmetGoHeight : 0f) + (IsEnergyShowed ? EnergyGoHeight : 0f));
            isPlacingFault = false;
            toRedraw = true;
        }

        if (GameConstants.isHelmetEnabled && !IsHelmetShowed)
        {
            isPlacingFault = false;
            HelmetGo.SetActive(true);
            IsHelmetShowed = true;
            HelmetGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(HelmetGo.GetComponent<RectTransform>().anchoredPosition.x,
                StartPos + (IsKatanaShowed ? KatanaGoHeight : 0f) + (IsEnergyShowed ? EnergyGoHeight : 0f));
            toRedraw = true;
        }

        if (GameConstants.isEnergyEnabled && !IsEnergyShowed)
        {
            isPlacingFault = false;
            EnergyGo.SetActive(true);
            IsEnergyShowed = true;
            EnergyGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(EnergyGo.GetComponent<RectTransform>().anchoredPosition.x,
                StartPos + (IsKatanaShowed ? KatanaGoHeight : 0f) + (IsHelmetShowed ? HelmetGoHeight : 0f));
            isPlacingFault = false;
            toRedraw = true;
        }

        // The size fitter and layout group are switched on for one frame after a reveal so the
        // left panel rebuilds, then switched off again.
        if (toRedraw)
        {
            leftPanelFitter.enabled = true;
            leftPanelLayout.enabled = true;
            StartCoroutine(MakeAfterFrame(() =>
            {
                leftPanelFitter.enabled = false;
                leftPanelLayout.enabled = false;
            }));
        }

        // The background shows whenever any panel is visible.
        background.SetActive(!isPlacingFault || IsKatanaShowed || IsHelmetShowed || IsEnergyShowed);
    }

    /// <summary>
    /// Runs the action on the next frame.
    /// </summary>
    IEnumerator MakeAfterFrame(Action makeMe)
    {
        yield return null;
        makeMe();
    }

	void FixedUpdate()
	{
		ShowAllowedItems();
	}

    /// <summary>
    /// Refreshes the displayed data once per frame, after all other updates,
    /// only when a refresh was requested.
    /// </summary>
    void LateUpdate()
    {
        UpdateDataItself();

    }

    /// <summary>
    /// Does nothing unless the debug setting is on.
    /// </summary>
    void ShowDebugItems()
    {
        if(!GameConstants.Settings.isDebug)
        {
            return;
        }

        DebugGo.gameObject.SetActive(GameConstants.Settings.isDebug);
        // Re-evaluated every frame, so the god-mode button returns while any of the three god-mode
        // sources is active.
        godModeOff.gameObject.SetActive(GameConstants.Cheats.GodMode || Utils.IsGodMode() ||  GameConstants.isWhalePetunGodMode);
        //FPS
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        D_FPS.text = "FPS: " + (1.0f / deltaTime).ToString("0.0");

        // Shows the larger of shield and revive time; zero or negative values show as 0.0.
        float shieldTime = GameConstants.GodModeShieldTime > GameConstants.GodModeReviveTime ? GameConstants.GodModeShieldTime : GameConstants.GodModeReviveTime;
        D_Shield.text = "Shield: " + (shieldTime > 0 ? shieldTime.ToString("0.0") : "0.0");
        D_Energy.text = "Energy: " + (GameConstants.EnergyTime > 0 ? GameConstants.EnergyTime.ToString("0.0") : "0.0");
        D_Fall.text = "Fall:" + GameConstants.GuardModeCount.ToString();
        D_Money.text = "Money:" + (GameConstants.CrazyMoneyTime > 0 ? GameConstants.CrazyMoneyTime.ToString("0.0") : "0.0");
    }

    void Update()
    {
        ShowDebugItems();
    }
    /// <summary>
    /// Just marking to update data
    /// </summary>
    public void UpdateData()
    {
        HaveToUpdateDataOnTheFrame = true;
    }

    /// <summary>
    /// Clears the flag before working, so a refresh runs once per request.
    /// </summary>
    void UpdateDataItself()
    {
        if (!HaveToUpdateDataOnTheFrame) { return; }
        HaveToUpdateDataOnTheFrame = false;

        // The pause button is usable only while the game is not over. A child named "Pause" with a
        // Button must exist.
        if (!GameConstants.isGameOver)
        {
            if (Instance != null)
            {
                Instance.transform.Find("Pause").GetComponent<Button>().interactable = true;
            }
        }
        else
        {
            if (Instance != null)
            {
                Instance.transform.Find("Pause").GetComponent<Button>().interactable = false;
            }
        }

        // Stops here, after the pause button is set, when the labels are not assigned.
        if (Floor == null)
            return;
		// The shown floor is MaxFloor minus 1. lastFloor starts at 0, so MaxFloor 1 causes no
		// pulse and MaxFloor 2 pulses once.
		if(lastFloor != (GameConstants.MaxFloor - 1))
		{
			lastFloor = (GameConstants.MaxFloor - 1);
			Floor.transform.parent.Pulsate(GameConstants.defaultGameItemPulsationTimeUp,
				GameConstants.defaultGameItemPulsationSizeUp, 
				GameConstants.defaultGameItemPulsationTimeDown, 0f, 1);
		}
		
        Floor.text = (GameConstants.MaxFloor - 1).ToString();
        // Math.Round rounds halves to even, so 2.5 shows as 2.
        Score.text = ((int)Math.Round(Utils.tempScoreKeeper)).ToString();
        Money.text = GameConstants.OneGameStatistics.Money.ToString();
        Helmet.text = GameConstants.Helmet.ToString();
        Katana.text = GameConstants.Katana.ToString();
        Energy.text = GameConstants.Energy.ToString();
		
		FillSliders();

        AlienBlood.text = GameConstants.OneGameStatistics.AlienBlood.ToString();
    }

    /// <summary>
    /// Clears only the cheat flag, so Update shows the button again if another god-mode source is
    /// still active.
    /// </summary>
    public void GodModeOff()
    {
        godModeOff.gameObject.SetActive(false);
        GameConstants.Cheats.GodMode = false;
    }

    /// <summary>
    /// Shows the bonus text with the given color.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="color">Color.</param>
    public void ShowBoxItem(string text, Color color)
    {
        // The color is applied after the animation starts, with alpha forced to 1.
        ShowBoxItem(text);
        BonusBox.color = new Color(color.r, color.g, color.b, 1);
    }

    public void ShowBoxItem(string text)
    {
        StartCoroutine(TextAnimation(text));
    }

    /// <summary>
    /// Scale up for 0.3 s, hold for 0.9 s, then scale down for 0.3 s: 1.5 s per message.
    /// </summary>
    private float scaleUpTime = 0.3f;
    private float scaleDownTime = 0.3f;
    private float scaleNoneTime = 0.9f;
    bool someTextAlreadyAnimating = false;
    IEnumerator TextAnimation(string text)
    {
        // Waits until any message already showing has finished.
        while (someTextAlreadyAnimating) { yield return null; }

        BonusBox.color = new Color(1, 1, 1, 1);
        BonusBox.text = text;
        someTextAlreadyAnimating = true;
        BonusBox.gameObject.transform.localScale = new Vector3(0, 0, 1);
        Tween.ScaleTo(BonusBox.gameObject, new Vector3(1, 1, 1), scaleUpTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleUpTime);

        yield return new WaitForSeconds(scaleNoneTime);

        Tween.ScaleTo(BonusBox.gameObject, new Vector3(0, 0, 0), scaleDownTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleDownTime);
        someTextAlreadyAnimating = false;
    }

    public void ShowAchievementEffect(string imagePath)
    {
        StartCoroutine(ShowAchievementEffectCor(imagePath));
    }

    /// <summary>
    /// Loads the effect prefab from Resources, creates it under this HUD, passes the image path,
    /// then plays the medal sound a frame later if InitializeTTT exists.
    /// </summary>
    IEnumerator ShowAchievementEffectCor(string imagePath)
    {
        yield return null;
        UnityEngine.Object loaded = Resources.Load("Prefabs/Effects/AchievementsEffect");
        yield return null;

        GameObject go = Instantiate(loaded, this.transform) as GameObject;
        AchievementEffect ae = go.GetComponent<AchievementEffect>();

        ae.SetImagePath(imagePath);

        yield return null;
        if(InitializeTTT.Instance)
        {
            InitializeTTT.PlaySound("Sounds/medals_jingle");
        }


    }

    public void ShowEnergyEffect()
    {
        StartCoroutine(ShowEnergyEffectCor());
    }

    /// <summary>
    /// Same sequence as the achievement effect, using the energy effect prefab and sound.
    /// </summary>
    IEnumerator ShowEnergyEffectCor()
    {
        yield return null;
        UnityEngine.Object loaded = Resources.Load("Prefabs/Effects/EnergyEffect");
        yield return null;

        GameObject go = Instantiate(loaded, this.transform) as GameObject;
        EnergyEffect energyEffect = go.GetComponent<EnergyEffect>();

        energyEffect.SetImagePath();

        yield return null;
        if (InitializeTTT.Instance)
        {
            InitializeTTT.PlaySound("Sounds/take_energetik");
        }
    }

    #region pause.menu
    /// <summary>
    /// Toggles the game-over flag and always opens the window; Continue clears the flag again.
    /// </summary>
    public void OnPause()
    {
        GameConstants.isGameOver = !GameConstants.isGameOver;
        PauseWindowOpen();
    }

    private void PauseWindowOpen()
    {
        PauseWindow.SetActive(true);
        PauseWindow.GetComponent<OpenableWindow>().OpenMe();
    }

    private void PauseWindowClose()
    {

        // Closes with the window's animation and deactivates it when the close finishes.
        PauseWindow.GetComponent<OpenableWindow>().CloseMe(DeactivateWindow);
    }

    private void DeactivateWindow()
    {
        // Checked because the callback runs later, when the window may already have been
        // destroyed.
        if (PauseWindow != null)
        {
            PauseWindow.SetActive(false);
        }
    }
    public void Dead()
    {
        PauseWindowClose();
        GameOver();
    }

    public void Continue()
    {
        GameConstants.isGameOver = false;
        PauseWindowClose();
    }

    /// <summary>
    /// During the tutorial it returns to the main menu. Otherwise it marks the game over with the
    /// killer "Self", saves challenges and data, shows the death screen and disables the pause
    /// button.
    /// </summary>
    void GameOver()
    {
        if (!GameConstants.Tutorial.isComplete)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            Enemy.ShowOnDeadPopupTipIfNeed();
			
            GameConstants.isGameOver = true;
            GameConstants.WasKilledBy = "Self";
            ChallengeUtils.SaveChallenges();
            ToTheTop.SaveLoadData.SaveData();

            if (DeadUI.Instance != null)
            {
                DeadUI.Instance.ShowDeadUI(GameConstants.WasKilledBy);
            }

            if (Instance != null)
            {
                Instance.transform.Find("Pause").GetComponent<Button>().interactable = false;
            }
        }
    }
    #endregion
}
