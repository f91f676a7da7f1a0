/*
 * Runs the challenge screen. When enabled, it slides three windows in and fills each panel by
 * index from GameConstants.Challenges.ActiveChallenges. When the first window arrives, it hands
 * out a pending level reward or runs the completion sequence. That sequence pulses the check marks
 * of completed active challenges, drops their panels, adds their Score to Experience, fetches
 * replacements through ChallengeUtils, grants a level reward if the level changed, and saves. The
 * static animationProcessing counter lets ChallengeCheatsItem refuse input meanwhile, and the
 * static Instance lets Reward and the cheat button reach the screen.
 */
using System;
using System.Collections;
using System.Linq;
using ToTheTop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class Challenge : MonoBehaviour
{
    private float dropTime = 0.3f;
    private float checkboxPulsationTime = 0.15f;
    private float checkboxDisappearTime = 1f;

    /// <summary>
    /// The per-challenge arrays below are indexed by position in ActiveChallenges, so each needs at
    /// least as many entries as there are active challenges. Only indices 0 to 2 of the three
    /// window arrays are used.
    /// </summary>
    public GameObject[] panelOpenPositions;
    public GameObject[] panelClosedPosition;
    public GameObject[] panelWindows;
    public ParticleSystem[] dusts;
    public GameObject[] panels;
    public Image[] checks;
    public GameObject[] availableStubs;
    public Text[] texts;
    public Text[] xps;
    public Slider[] tasksBar;
    public Text[] tasksProgress;
    public Text alienBlood;
    public Text Money;

    public GameObject popupExpWindow;
    public Text popupExpCount;
    public Text popupExpHeader;

    public Graphic onCloseSceneImage;

    private const float checkBoxTime = 1.5f;
    private const float panelsTime = 1f;
    private const float totalAnimationTime = 5f;
    /// <summary>
    /// Raised by each animation coroutine when it starts and lowered when it finishes; zero means
    /// no animation is running.
    /// </summary>
    public static int animationProcessing = 0;

    protected Canvas[] canvases;

    public static Challenge Instance;

    /// <summary>
    /// Caches each panel's Canvas so DropFinishedPanelsFromUpward can change its sorting order. The
    /// array is allocated only once, on the first call.
    /// </summary>
    protected void GetCanvases() {
        if (canvases == null)
            canvases = new Canvas[panels.Length];

        for (int c = 0; c < panels.Length; c++) {
            canvases[c] = panels[c].GetComponent<Canvas>();
        }
    }

    /// <summary>
    /// Closes through the main menu's appearable when the screen is an overlay there; otherwise it
    /// loads the MainMenu scene.
    /// </summary>
    public void CloseWindow() {
        Telemetry.OpenScene("MainMenu");
        if (MainMenu.Instance != null)
            MainMenu.Instance.challengesAppearable.Close();
        else
            SceneManager.LoadScene("MainMenu");
    }

    private void OnEnable() {
        Init();
    }

    /// <summary>
    /// Starts right away unless MainMenu.forceOpen is nonzero and the challenges view is not yet
    /// opened. Reading Opened requires MainMenu.Instance to exist whenever forceOpen is nonzero.
    /// </summary>
    void Init() {
        Instance = this;
        GetCanvases();
        if (MainMenu.forceOpen == 0 || MainMenu.Instance.challengesAppearable.Opened)
            OnEnableCanvas();
    }

    /// <summary>
    /// Panel data is filled in the same frame the slide-in coroutine starts. The slide waits five
    /// frames first, so the texts are in place before the windows move.
    /// </summary>
    public void OnEnableCanvas() {
        StartCoroutine(StartBeginSceneAnim());
        HaveToDoDefinetlyOnStart();
    }

    /// <summary>
    /// Resets every canvas to sorting order 1. Each completed active challenge then gets its panel
    /// pulsed with resultAngle 4 over dropTime, dust after 0.3 / 1.1 ≈ 0.27 s, and sorting order 2
    /// so it draws above the rest.
    /// </summary>
    private void DropFinishedPanelsFromUpward() {

        float resultAngle = 4f;
        bool[] completedPanels = new bool[GameConstants.Challenges.ActiveChallenges.Count];

        //set to default order
        for (int i = 0; i < canvases.Length; i++)
            canvases[i].sortingOrder = 1;

        //set to droped order
        for (int loop = 0; loop < GameConstants.Challenges.ActiveChallenges.Count; loop++) {
            completedPanels[loop] = GameConstants.Challenges.ActiveChallenges[loop].Completed;
            if (GameConstants.Challenges.ActiveChallenges[loop].Completed && GameConstants.Challenges.ActiveChallenges[loop].Active) {
                //Pulsation

                panels[loop].transform.Pulsate(0f, resultAngle, dropTime, pulseCount: 1);
                this.StartDust(loop, dropTime / 1.1f);
                canvases[loop].sortingOrder = 2;
            }

        }
    }

    private void StartDust(int index, float afterDelay) {
        StartCoroutine(StartDustCor(index,afterDelay));
    }

    /// <summary>
    /// After the delay, emits 500 particles from that slot's dust system and plays the task sound.
    /// </summary>
    IEnumerator StartDustCor(int index, float afterDelay) {
        yield return new WaitForSeconds(afterDelay);
        dusts[index].Emit(500);
        InitializeTTT.PlaySound("Sounds/task1");
    }

    /// <summary>
    /// Shows one panel per active challenge and activates any newly available ones. Reward, texts
    /// and stubs are filled afterwards so they reflect the activated challenges.
    /// </summary>
    private void HaveToDoDefinetlyOnStart() {
        Instance = this;
        Telemetry.OpenScene("Challenge");
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++)
            panels[i].SetActive(true);

        GetActiveChallenges();
        SetRewardData(GameConstants.Level);
        SetChallengeData();
        ActivateStubs();
    }

    private void SetRewardData(int level) {
        Reward reward = NewLevelRewardWindow.RewardWillBe(level);
        alienBlood.text = reward.BloodCount.ToString();
        Money.text = reward.MoneyCount.ToString();
    }

    /// <summary>
    /// Runs when window 0 reaches its open position and again from Reward.Get. If GiveRewardIfExist
    /// reports a reward, it stops here; Reward.Get calls back after paying out. Otherwise completed
    /// challenges animate, or only the experience bar does.
    /// </summary>
    public void HaveToDoOnStartAfterAllAnims() {
        if (NewLevelRewardWindow.GiveRewardIfExist()) {
            return;
        }
        // IsSomeChallengeComplete runs first and marks finished challenges as completed. The
        // ordered-challenge check is reached only when it found none.
        if (IsSomeChallengeComplete() || ChallengeUtils.CheckCompleteActiveOrderedChallenge()) {
            this.StartCoroutine(StartAnimation());
        } else {
            LevelBarControl.AnimateExpAdding();
        }
    }

    /// <summary>
    /// Places the three windows at their closed spots and waits five frames. It then moves each to
    /// its open spot over MovePanelTime; window 0 reaching its target triggers
    /// HaveToDoOnStartAfterAllAnims.
    /// </summary>
    IEnumerator StartBeginSceneAnim() {
        for (int i = 0; i < 3; i++)
            panelWindows[i].transform.position = panelClosedPosition[i].transform.position;
        for (int i = 0; i < 5; i++)
            yield return null;
        for (int i = 0; i < 3; ++i) {
            MoveExtension.SmoothMove(panelWindows[i].transform, panelOpenPositions[i].transform, GameConstants.MovePanelTime, true);
        }
        panelWindows[0].transform.ActionOnContactMake(panelOpenPositions[0].transform, HaveToDoOnStartAfterAllAnims, false);
    }

    /// <summary>
    /// Each inactive slot that ChallengeUtils.IsNextAvailable allows is activated by index.
    /// </summary>
    void GetActiveChallenges() {
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
            if (!GameConstants.Challenges.ActiveChallenges[i].Active && ChallengeUtils.IsNextAvailable(i)) {
                ChallengeUtils.GetActiveChallenges(i);
            }
        }
    }

    /// <summary>
    /// Used after the cheat button marks a challenge completed. It refreshes the panels and reward
    /// text, then starts the completion sequence without the slide-in.
    /// </summary>
    public void UpdateAnimation() {
        for (int l = 0; l < GameConstants.Challenges.ActiveChallenges.Count; l++)
            panels[l].SetActive(true);

        SetRewardData(GameConstants.Level);
        SetChallengeData();
        if (IsSomeChallengeComplete() || ChallengeUtils.CheckCompleteActiveOrderedChallenge()) {
            this.StartCoroutine(StartAnimation());
        }
    }

    void ActivateStubs() {
        for (int i = 0; i < availableStubs.Length; i++) {
            availableStubs[i].SetActive(ChallengeEnded(i));
        }
    }

    /// <summary>
    /// A stub covers a slot that has no challenge at that index. It also covers a slot that has no
    /// next challenge available and is not both active and unfinished. With two active challenges,
    /// for example, the third stub always shows.
    /// </summary>
    static bool ChallengeEnded(int number) {
        if (GameConstants.Challenges.ActiveChallenges.Count <= number)
            return true;

        if (ChallengeUtils.IsNextAvailable(number) || (GameConstants.Challenges.ActiveChallenges[number].Active && !GameConstants.Challenges.ActiveChallenges[number].Completed)){
            return false;
        }
        return true;
    }


    /// <summary>
    /// Completes every active challenge with Quantity above zero and Collected at least Quantity,
    /// clamping Collected down; for example, 12/10 becomes 10/10. Zero-quantity challenges are
    /// never completed here.
    /// </summary>
    bool IsSomeChallengeComplete() {
        bool isComplete = false;
        for (int j = 0; j < GameConstants.Challenges.ActiveChallenges.Count; ++j) {
            if (GameConstants.Challenges.ActiveChallenges[j].Quantity > 0 && GameConstants.Challenges.ActiveChallenges[j].Quantity <= GameConstants.Challenges.ActiveChallenges[j].Collected &&
                GameConstants.Challenges.ActiveChallenges[j].Active) {
                GameConstants.Challenges.ActiveChallenges[j].Collected = GameConstants.Challenges.ActiveChallenges[j].Quantity;
                GameConstants.Challenges.ActiveChallenges[j].Completed = true;
                isComplete = true;
            }
        }

        return isComplete;
    }

    /// <summary>
    /// Sums Score over completed active challenges and clamps their progress. Replacements are
    /// fetched only if at least one was found, and Experience grows only by a nonzero sum.
    /// </summary>
    void AddExpForFinishedChallenges() {
        bool isComplete = false;
        int expCount = 0;

        for (int j = 0; j < GameConstants.Challenges.ActiveChallenges.Count; ++j) {
            if (GameConstants.Challenges.ActiveChallenges[j].Completed  && GameConstants.Challenges.ActiveChallenges[j].Active) {
                GameConstants.Challenges.ActiveChallenges[j].Collected = GameConstants.Challenges.ActiveChallenges[j].Quantity;
                GameConstants.Challenges.ActiveChallenges[j].Completed = true;
                expCount += GameConstants.Challenges.ActiveChallenges[j].Score;
                isComplete = true;
            }
        }

        if (isComplete) {
            SetNewActiveChallenges();
            if (expCount != 0) {
                GameConstants.Experience += expCount;
            }
        }
    }

    /// <summary>
    /// Each localized text is formatted with its Quantity, and progress shows as Collected/Quantity
    /// (e.g. 3/10) on a 0..Quantity slider. The panel's cheat button, if any, learns which index it
    /// controls.
    /// </summary>
    void SetChallengeData() {
        for (int i = 0; i < GameConstants.Challenges.ActiveChallenges.Count; i++) {
            texts[i].text = string.Format(LocalizationManager.GetLocalizedValue(GameConstants.Challenges.ActiveChallenges[i].Text), GameConstants.Challenges.ActiveChallenges[i].Quantity);
            tasksProgress[i].text  = GameConstants.Challenges.ActiveChallenges[i].Collected+"/"+GameConstants.Challenges.ActiveChallenges[i].Quantity;
            xps[i].text = GameConstants.Challenges.ActiveChallenges[i].Score.ToString();

            tasksBar[i].minValue = 0;
            tasksBar[i].maxValue = GameConstants.Challenges.ActiveChallenges[i].Quantity;
            tasksBar[i].value = GameConstants.Challenges.ActiveChallenges[i].Collected;

            SettingChallengeCheatsItem(xps[i].transform.parent, i);
        }
    }

    void SetNewActiveChallenges() {
        ChallengeUtils.GetNewActiveChallenges();
        SetChallengeData();
        ActivateStubs();
    }

    /// <summary>
    /// Looks for a child named Cheat beside the XP text; panels without one are skipped.
    /// </summary>
    void SettingChallengeCheatsItem(Transform cheatsParent, int id) {
        if (cheatsParent.Find("Cheat") != null) {
            ChallengeCheatsItem ch = cheatsParent.Find("Cheat").GetComponent<ChallengeCheatsItem>();
            ch.id = id;
        }
    }

    /// <summary>
    /// With no MainMenu instance, Escape loads the MainMenu scene directly. Otherwise it closes the
    /// overlay, but only while this object is active.
    /// </summary>
    void Update() {
        if (MainMenu.Instance == null && Input.GetKeyDown(KeyCode.Escape)) {
            Telemetry.OpenScene("MainMenu");
            SceneManager.LoadScene("MainMenu");
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (gameObject.AmIActive()) {
                CloseWindow();
                return;
            }
        }
    }

    /// <summary>
    /// Waits for the check-mark pulse plus 1.1 times the hide delay (0.15 + 1.1 = 1.25 s) before
    /// the panel step starts. Its own count is released once that step has been started.
    /// </summary>
    IEnumerator StartAnimation() {
        ++animationProcessing;
        StartCoroutine(AnimateCheckbox());
        yield return new WaitForSeconds(checkboxPulsationTime + checkboxDisappearTime*1.1f);
        StartCoroutine(AnimatePanels());
        --animationProcessing;
    }

    /// <summary>
    /// Completed active challenges get their check mark at full opacity and scale 5, pulsed over
    /// 0.15 s. After that time and one more frame, each mark is scheduled to turn transparent 1 s
    /// later.
    /// </summary>
    IEnumerator AnimateCheckbox() {
        ++animationProcessing;
        Vector3 checkboxMaxSize = new Vector3(5f, 5f, 5f);
        for (int k = 0; k < GameConstants.Challenges.ActiveChallenges.Count; k++) {
            if (GameConstants.Challenges.ActiveChallenges[k].Completed  && GameConstants.Challenges.ActiveChallenges[k].Active) {
                checks[k].color = new Color(checks[k].color.r, checks[k].color.g, checks[k].color.b, 1);
                checks[k].transform.localScale = checkboxMaxSize;
                checks[k].transform.Pulsate(0f, checkboxMaxSize.x, checkboxPulsationTime, pulseCount: 1);
            }
        }
        yield return new WaitForSeconds(checkboxPulsationTime);
        yield return null;
        for (int k = 0; k < GameConstants.Challenges.ActiveChallenges.Count; k++)
        {
            if (GameConstants.Challenges.ActiveChallenges[k].Completed && GameConstants.Challenges.ActiveChallenges[k].Active)
            {
                StartCoroutine(DissapearImmidiatlyAfterTime(checks[k], checkboxDisappearTime));
            }
        }
        --animationProcessing;
    }

    /// <summary>
    /// Sets alpha to 0 in a single step after the wait instead of fading.
    /// </summary>
    IEnumerator DissapearImmidiatlyAfterTime(Graphic dissapearMe, float forTime) {
        yield return new WaitForSeconds(forTime);
        dissapearMe.color = new Color(dissapearMe.color.r, dissapearMe.color.g, dissapearMe.color.b, 0);
    }

    /// <summary>
    /// Fades alpha linearly from its current value to 0 over forTime seconds, then forces 0 in case
    /// the last frame ended above it.
    /// </summary>
    IEnumerator DissapearForTime(Graphic dissapearMe, float forTime) {
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float r = dissapearMe.color.r;
        float g = dissapearMe.color.g;
        float b = dissapearMe.color.b;
        float startAlpha = dissapearMe.color.a;
        int resultAlhpa = 0;
        while (deltaTime <= forTime) {
            deltaTime = Time.time - startTime;
            float fractJourney = deltaTime / forTime;
            float alpha = Mathf.Lerp(startAlpha, resultAlhpa, fractJourney);
            dissapearMe.color = new Color(r,g,b,alpha);
            yield return null;
        }
        dissapearMe.color = new Color(r,g,b,0);
    }

    /// <summary>
    /// Drops finished panels and credits their experience before animating the bar. After dropTime
    /// it grants a reward if Level differs from lastLevel, then records the current level and
    /// experience as already seen.
    /// </summary>
    IEnumerator AnimatePanels() {
        ++animationProcessing;
        bool[] completedPanels = new bool[GameConstants.Challenges.ActiveChallenges.Count];

        DropFinishedPanelsFromUpward();
        AddExpForFinishedChallenges();

        LevelBarControl.AnimateExpAdding();

        //hardcode - simulation delay time before animation;
        yield return new WaitForSeconds(dropTime);

        if (GameConstants.lastLevel != GameConstants.Level) {
            NewLevelRewardWindow.GiveNewRewardSt();
            SetRewardData(GameConstants.Level);
            SaveLoadData.SaveMoneyBloodAndExp();
        }
        GameConstants.lastExpCount = GameConstants.Experience;
        GameConstants.lastLevel = GameConstants.Level;
        // A newly completed ordered challenge restarts the whole sequence, so chained completions
        // animate one after another.
        if (ChallengeUtils.CheckCompleteActiveOrderedChallenge()) {
            SetChallengeData();
            StartCoroutine(StartAnimation());
        }
        ChallengeUtils.SaveLastPlayerLevelAndCompleted();
        --animationProcessing;
    }
}
