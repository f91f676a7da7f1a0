/*
 * Runs the end-of-game screen: it fills in the run's floor, money and alien blood, lays out the
 * panels by whether new achievements were earned, and plays a timed sequence of saves, stamps,
 * reward tripling, challenge sliders and level rewards. It also sends game stats, may show an
 * interstitial ad depending on the active ad experiment, and gates every button handler on a flag
 * that is cleared while the ad is showing. The class InterstitialCallback adapts the Appodeal
 * listener interface to plain delegates, so the screen's handlers run as the ad starts and closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.UI;
using ToTheTop;
using System.Collections.Generic;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using System.Linq;

/// <summary>
/// Start calls UpdateData, which launches GameOverMainAnimation and sets the texts; the button
/// handlers below all return early while IsButtonsEnabled is false.
/// </summary>
public class GameOver : MonoBehaviour
{
    public Text Floor;
    public Text Money;
    public Text AlienBlood;
    public Text BestFloor;
    public Image[] AchievementImages;

    public GameObject StampFloor;
    public GameObject StampScore;

    public GameObject AchObject;
    public GameObject middlePanelBackgroundJustRevenue;
    public GameObject middlePanelBackgroundAchieve;
    public GameObject achievePanel;
    public GameObject revenueLabel;

    [Space(10)]
    public GameObject challengePanel;
    public GameObject challengeAchieveExistPosition;
    public GameObject challengeAchieveNotExistPosition;

    [Space(10)]
    public GameObject revenuePanel;
    public GameObject revenueAchieveExistPosition;
    public GameObject revenueAchieveNotExistPosition;

    [Space(10)]
    public GameObject tasksLabel;
    public GameObject tasksLabelAchieveExistPosition;
    public GameObject tasksLabelAchieveNotExistPosition;

    /// <summary>
    /// Duration in seconds of each record stamp's fade and pulse; it is also the delay before
    /// MultipleReward begins.
    /// </summary>
    float stampTime = 0.2f;
    /// <summary>
    /// Set false only by ShowAds, and set back to true by onInterstitialFinished or
    /// DelayedActivate.
    /// </summary>
    private bool IsButtonsEnabled = true;

    void Start()
    {
        UpdateData();
        StartCoroutine(DelayedActivate(1f));

        // Stats go out in normal play, and in debug mode only when SendStatsIfCheater is set.
        if (!GameConstants.DebugMode || GameConstants.SendStatsIfCheater)
        {
            Telemetry.SendGameStats(GameStatistics.GameStatsJson());
        }

        // Any exception from the ad experiment code is swallowed, so a failing ad SDK cannot abort
        // the rest of Start.
        try
        {
            CheckExperimentAds();
        }
        catch { }
    }

    /// <summary>
    /// Sets the button flag back to true when the coroutine resumes after yielding the given value.
    /// </summary>
    IEnumerator DelayedActivate(float delay)
    {
        yield return delay;
        IsButtonsEnabled = true;
    }

    void OnDestroy()
    {
        // Clears the challenge data of the finished game when this screen is left.
        ChallengeUtils.CleanInGameChallengesData();
    }

    /// <summary>
    /// Switches between the layout with the achievement panel and the one without, moving each
    /// panel onto an invisible marker object placed for that layout.
    /// </summary>
    void SetMiddlePanelBackground(bool hasNewAchieve = false)
    {

        middlePanelBackgroundAchieve.SetActive(hasNewAchieve);
        middlePanelBackgroundJustRevenue.SetActive(!hasNewAchieve);
        achievePanel.SetActive(hasNewAchieve);

        if (hasNewAchieve)
        {
            revenuePanel.transform.localPosition = revenueAchieveExistPosition.transform.localPosition;
            challengePanel.transform.localPosition = challengeAchieveExistPosition.transform.localPosition;
            tasksLabel.transform.localPosition = tasksLabelAchieveExistPosition.transform.localPosition;
            // Only the label's y changes (-51 with achievements, -45 without); x and z keep their
            // current local values.
            revenueLabel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(revenueLabel.transform.localPosition.x, -51, revenueLabel.transform.localPosition.z);
        }
        else
        {
            revenuePanel.transform.localPosition = revenueAchieveNotExistPosition.transform.localPosition;
            challengePanel.transform.localPosition = challengeAchieveNotExistPosition.transform.localPosition;
            tasksLabel.transform.localPosition = tasksLabelAchieveNotExistPosition.transform.localPosition;
            revenueLabel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(revenueLabel.transform.localPosition.x, -45, revenueLabel.transform.localPosition.z);

        }
    }

    /// <summary>
    /// Decides from the current ad experiment whether this game over triggers an interstitial; each
    /// counter it resets lives in GameConstants.Ads and persists across games.
    /// </summary>
    void CheckExperimentAds()
    {
        switch (GameConstants.Ads.experimentID)
        {
            case GameConstants.Ads.Experiment.expads1_deads5:
            case GameConstants.Ads.Experiment.expads3_deads5:
            case GameConstants.Ads.Experiment.expads2_deads5:
                // Pre-increment counts this death first, so from 0 the fifth game over reaches 5,
                // shows the ad and resets to 0.
                if (++GameConstants.Ads.DeadsCntr >= 5)
                {
                    GameConstants.Ads.DeadsCntr = 0;
                    ShowAds();
                }
                break;
            case GameConstants.Ads.Experiment.expads1_floor250:
            case GameConstants.Ads.Experiment.expads2_floor250:
                // The floor-based variants only read FloorCntr here and never increment it.
                if (GameConstants.Ads.FloorCntr >= 250)
                {
                    GameConstants.Ads.FloorCntr = 0;
                    ShowAds();
                }
                break;
            case GameConstants.Ads.Experiment.expads1_floor500:
                if (GameConstants.Ads.FloorCntr >= 500)
                {
                    GameConstants.Ads.FloorCntr = 0;
                    ShowAds();
                }
                break;
            case GameConstants.Ads.Experiment.expads2_floor100:
            case GameConstants.Ads.Experiment.expads3_floor100:
                if (GameConstants.Ads.FloorCntr >= 100)
                {
                    GameConstants.Ads.FloorCntr = 0;
                    ShowAds();
                }
                break;
            case GameConstants.Ads.Experiment.expads3_floor1005d:
                // Deaths are counted on every game over, but the ad shows only once 100 floors and
                // 5 deaths have both been reached, and then both counters reset.
                ++GameConstants.Ads.DeadsCntr;
                if (GameConstants.Ads.FloorCntr >= 100 && GameConstants.Ads.DeadsCntr >= 5)
                {
                    GameConstants.Ads.FloorCntr = 0;
                    GameConstants.Ads.DeadsCntr = 0;
                    ShowAds();
                }
                break;
        }
    }

    /// <summary>
    /// Reports the ad request first, then shows the interstitial only if one is loaded and ads were
    /// not removed by a purchase; the buttons stay disabled until the finish callback runs.
    /// </summary>
    void ShowAds()
    {
        Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "Interstitial", "AfterGame");

        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL) && !GameConstants.Shop.RemoveAds)
        {
            Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "Interstitial", "AfterGame");
            var interCallback = new InterstitialCallback(onInterstitialFinished, onInterstitialClosed, OnInterstitialBegin, OnInterstitialLoad);
            IsButtonsEnabled = false;
            Appodeal.setInterstitialCallbacks(interCallback);
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
    }

    void onInterstitialFinished()
    {
        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "Interstitial", "AfterGame");
        IsButtonsEnabled = true;
    }
    void onInterstitialClosed()
    {

    }
    void OnInterstitialBegin()
    {
        Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "Interstitial", "AfterGame");
    }
    void OnInterstitialLoad()
    {

    }

    /// <summary>
    /// Counts a new game, clears the per-game data and loads the game scene.
    /// </summary>
    public void RetartGame()
    {
        if (!IsButtonsEnabled)
            return;
        GameConstants.Statistics.GamesCntr++;
        GameConstants.ClearGameData();
        LoadingWindow.LoadScene("Game");
    }

    /// <summary>
    /// Clears the game data and then reruns UpdateData, which restarts the whole main animation
    /// including its saves.
    /// </summary>
    public void ResetGameData()
    {
        if (!IsButtonsEnabled)
            return;
        Utils.ClearGameData();
        UpdateData();
    }

    public void ShowMainMenu()
    {
        if (!IsButtonsEnabled)
            return;
        LoadingWindow.LoadScene("MainMenu");
    }

    public void ShowAchevements()
    {
        if (!IsButtonsEnabled)
            return;
        MainMenu.OpenMainMenuWindow(MainMenu.Window.Achievements);
    }

    public void ShowShop()
    {
        if (!IsButtonsEnabled)
            return;
        Telemetry.OpenScene("Shop");
        MainMenu.OpenMainMenuWindow(MainMenu.Window.Shop);
    }

    public void ShowChallenge()
    {
        if (!IsButtonsEnabled)
            return;
        MainMenu.OpenMainMenuWindow(MainMenu.Window.Daily);
    }

    void Update()
    {
        // The Escape key (the Android back button) takes the same route as the main-menu button,
        // so it is also blocked while an ad is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
            ShowMainMenu();
    }

    /// <summary>
    /// Triples the run's money and blood on a new best floor. For example, with Money at 40 the
    /// text scrolls to 120, the money challenge is credited 120 - 40 = 80, and 80 coins are thrown
    /// toward the counter. The texts must still hold plain integers here, or int.Parse throws.
    /// </summary>
    IEnumerator MultipleReward(float delay)
    {
        yield return new WaitForSeconds(delay);

        float timeToScroll = 0.5f;
        int moneyBeen = int.Parse(Money.text);
        int targetMoney = int.Parse(Money.text) * 3;
        int targetBlood = int.Parse(AlienBlood.text) * 3;
        // The "x3" popup is skipped when no money was earned.
        if (targetMoney != 0)
        {
            TextThrower.Instance.ThrowText(Money.transform.position, "x" + 3, 70, true);
        }
        int addMoney = int.Parse(Money.text) * 2;
        int addBlood = int.Parse(AlienBlood.text) * 2;
        ScrollTextExtension.Scroll(Money, int.Parse(Money.text), targetMoney, timeToScroll);
        ScrollTextExtension.Scroll(AlienBlood, int.Parse(AlienBlood.text), targetBlood, timeToScroll);
        yield return new WaitForSeconds(timeToScroll);
        // The texts are set explicitly after the scroll time so they end on the exact target
        // values.
        Money.text = targetMoney.ToString();
        AlienBlood.text = targetBlood.ToString();
        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Money", targetMoney - moneyBeen ,true);
        yield return new WaitForSeconds(0.2f);
        
        Vector3 positionM = Reward.SoloveRelative(Money.transform.position, Thrower.Instance.transform);
        Vector3 positionB = Reward.SoloveRelative(AlienBlood.transform.position, Thrower.Instance.transform);

        Thrower.Instance.ThrowCoins(addMoney, positionM, false);
        Thrower.Instance.ThrowBloods(addBlood, positionB, false);
    }

    /// <summary>
    /// Saves, animates the experience bar and floor counter, then stamps any new best floor or
    /// score and waits before showing challenge progress and level rewards. The total wait is 1.2 s
    /// after a new best floor (stampTime plus 1) and 0.5 s otherwise; it saves again at the end.
    /// </summary>
    IEnumerator GameOverMainAnimation()
    {
        SaveLoadData.SaveData();

        LevelBarControl.AnimateExpAdding();

        // The displayed floor is MaxFloor - 1, matching the value written in UpdateData and used
        // for the best-floor check.
        ScrollTextExtension.Scroll(Floor, 0, GameConstants.MaxFloor - 1, LevelBarControl.defaultAnimationTime / 2);

        yield return new WaitForSeconds(LevelBarControl.defaultAnimationTime / 2);

        bool multipled = false;
        // A new best floor sets multipled, which triggers the tripled reward and the longer wait
        // below.
        if (GameConstants.BestFloor < GameConstants.MaxFloor - 1)
        {
            multipled = true;
            GameConstants.BestFloor = GameConstants.MaxFloor - 1;

            StampFloor.SetActive(true);
            Tween.ImageColorTo(StampFloor, Color.white, stampTime, Tween.EaseType.Linear);
            StampFloor.transform.Pulsate(0f, 10 / 2.5f, stampTime);

            StartCoroutine(MultipleReward(stampTime));

            BestFloor.gameObject.SetActive(false);
        }
        else
        {
            BestFloor.text = LocalizationManager.GetLocalizedValue("GameOver_Best") + GameConstants.BestFloor.ToString();
            BestFloor.gameObject.SetActive(true);
        }

        if (GameConstants.BestScore < GameConstants.LastScore)
        {
            GameConstants.BestScore = GameConstants.LastScore;

            StampScore.SetActive(true);
            Tween.ScaleTo(StampScore, new Vector3(1, 1, 0), stampTime, Tween.EaseType.CubeIn);
            Tween.ImageColorTo(StampScore, Color.white, stampTime, Tween.EaseType.Linear);
        }

        if (multipled)
        {
            yield return new WaitForSeconds(stampTime);
        }

        if (multipled)
        {
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        GameOverChallengesControl.ShowSliderAnimationsStatic();

        // A level-up grants the new-level reward; otherwise any pending reward is given through
        // GiveRewardIfExist.
        if (GameConstants.lastLevel != GameConstants.Level)
            NewLevelRewardWindow.GiveNewRewardSt();
        else if (NewLevelRewardWindow.GiveRewardIfExist())
        {
        }

        // Recording the current experience and level here means the next game over compares
        // against this game's values.
        GameConstants.lastExpCount = GameConstants.Experience;
        GameConstants.lastLevel = GameConstants.Level;

        SaveLoadData.SaveData();
    }


    /// <summary>
    /// Starts the main animation coroutine first; the texts below are set in the same frame, before
    /// the coroutine's first wait ends.
    /// </summary>
    void UpdateData()
    {
        StartCoroutine(GameOverMainAnimation());

        Floor.text = (GameConstants.MaxFloor - 1).ToString();
        Utils.tempScoreKeeper = 0;
        Money.text = GameConstants.OneGameStatistics.Money.ToString();
        AlienBlood.text = GameConstants.OneGameStatistics.AlienBlood.ToString();

        if (CalculateAchievements.newAchievements.Count == 0)
        {
            AchObject.SetActive(false);
            SetMiddlePanelBackground(false);
        }
        else
        {
            SetMiddlePanelBackground(true);
        }

        // Places sprites by how many achievements are new: one goes to index 2, two go to the
        // first and last slots, and three go to the first slot, index 2 and the last slot. Four or
        // more fill the slots in order and ignore any beyond the array length. With a count of 0
        // the default loop runs zero times.
        switch (CalculateAchievements.newAchievements.Count)
        {
            case 1:
                AchievementImages[2].gameObject.SetActive(true);
                AchievementImages[2].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[0]);
                break;
            case 2:
                AchievementImages[0].gameObject.SetActive(true);
                AchievementImages[0].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[0]);
                AchievementImages[AchievementImages.Length - 1].gameObject.SetActive(true);
                AchievementImages[AchievementImages.Length - 1].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[1]);
                break;
            case 3:
                AchievementImages[0].gameObject.SetActive(true);
                AchievementImages[0].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[0]);
                AchievementImages[2].gameObject.SetActive(true);
                AchievementImages[2].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[1]);
                AchievementImages[AchievementImages.Length - 1].gameObject.SetActive(true);
                AchievementImages[AchievementImages.Length - 1].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[2]);
                break;
            default:
                for (int i = 0; i < CalculateAchievements.newAchievements.Count; i++)
                {
                    if (i < AchievementImages.Length)
                    {
                        AchievementImages[i].gameObject.SetActive(true);
                        AchievementImages[i].sprite = Resources.Load<Sprite>(CalculateAchievements.newAchievements[i]);
                    }
                }
                break;
        }
    }

}

/// <summary>
/// Forwards Appodeal interstitial events to the delegates given to the constructor, skipping any
/// that are null.
/// </summary>
class InterstitialCallback : IInterstitialAdListener
{
    protected Action _onFinish;
    protected Action _onClosed;
    protected Action _onBegin;
    protected Action _onLoad;

    public InterstitialCallback(System.Action onFinish, System.Action onClosed, System.Action onBegin, System.Action onLoad)
    {
        this._onFinish = onFinish;
        this._onClosed = onClosed;
        this._onBegin = onBegin;
        this._onLoad = onLoad;
    }

    public void onInterstitialLoaded(bool isPrecache)
    {
        if (_onLoad != null)
            _onLoad();
    }

    public void onInterstitialFailedToLoad()
    {
    }

    /// <summary>
    /// Both the begin and finish delegates run as soon as the ad is shown, so GameOver re-enables
    /// its buttons at that point rather than on close.
    /// </summary>
    public void onInterstitialShown()
    {
        if (_onBegin != null)
            _onBegin();
        if (_onFinish != null)
            _onFinish();
    }

    public void onInterstitialClosed()
    {
        if (_onClosed != null)
            _onClosed();
    }

    public void onInterstitialClicked()
    {
    }
}
