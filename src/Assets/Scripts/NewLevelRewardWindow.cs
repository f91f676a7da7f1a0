/*
 * Shows a popup that grants the money and alien-blood reward for a new level, and offers a
 * rewarded video through Appodeal that doubles it. GenerateNextReward adds the level's base reward
 * to any pending reward and stores the sum in GameConstants.haveToGive. HaveNotGivedReward copies
 * that pending reward into nextReward before ShowPopup fills the texts and slides the panel in.
 * GetReward applies nextReward and slides the panel out. The doubling path waits for the ad to
 * load, and on a finished view it animates the numbers before doubling nextReward. The static
 * Instance lets other code trigger the popup without a reference.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Random = UnityEngine.Random;
 
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class NewLevelRewardWindow : MonoBehaviour {

    public GameObject popupWindow;
    public Graphic rewardWindowDoesNotTouchAnyElse;
    public GameObject rewardWindowOpenedPosition;
    public GameObject rewardWindowClosedPosition;

    public Text popupAlienBlood;
    public Text popupMoney;

    public Button buttonGet;
    public Button buttonGet1;
    public Button buttonGet2;

    public Text buttonGetText;
    public Text buttonGet2Text;
    public Text buttonOkText;

    /// <summary>
    /// Reward formula inputs used by RewardWillBe: starting amounts and the per-level increase for
    /// blood and money.
    /// </summary>
    public static int AlienBloodRewardStart = 1;
    public static int MoneyRewardStart = 1000;
    public static int AlienBloodRewardIncrease = 1;
    public static int MoneyRewardIncrease = 1500;

    public GameObject loadingCircle;

    public Transform popupAlienBloodIcon;
    public Transform popupMoneyBagIcon;

    private bool _isAdvBegined;
    /// <summary>
    /// Pulse timing and scale for the doubling animation: labels grow to 1.15 times their size over
    /// 0.2 s and shrink back over 0.2 s.
    /// </summary>
    private float animationTimeUp = 0.2f;
    private float animationTimeDown = 0.2f;
    private float animationSizeUp = 1.15f;

    private Coroutine _slowUpdate;
    
    /// <summary>
    /// Static, so it is shared by every window; ShowPopup resets it to false, and a finished
    /// rewarded video sets it to true.
    /// </summary>
    public static bool showDoubleIncome;
    public static NewLevelRewardWindow Instance;

    private Reward nextReward = new Reward();

    /// <summary>
    /// Takes the static slot when it is empty or the current holder is inactive or disabled;
    /// OnEnable calls this again, so a re-enabled window can reclaim the slot.
    /// </summary>
    private void Awake() {
        if (Instance == null || !Instance.isActiveAndEnabled) {
            Instance = this;
        }
    }

    private void Start() {

    }

    private void Update() {
    }

    private void OnEnable() {
        Awake();
        StartStopSlowUpdate(true);
    }

    private void OnDisable() {
        StartStopSlowUpdate(false);
    }


    /// <summary>
    /// Records the current level and experience as the last seen values when the window is
    /// destroyed.
    /// </summary>
    private void OnDestroy() {
        GameConstants.lastLevel = GameConstants.Level;
        GameConstants.lastExpCount = GameConstants.Experience;
    }

    private void StartStopSlowUpdate(bool start) {
        if (start) {
            // Keeps one polling coroutine per window even if OnEnable runs more than once.
            if (_slowUpdate == null) {
                _slowUpdate = StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime));
            }
        }
        else {
            StopCoroutine(_slowUpdate);
            _slowUpdate = null;
        }
    }

    private IEnumerator SlowUpdate(float delay) {
        while (true) {
            ControlButtons();
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Returns true only when a pending reward existed and its popup was shown.
    /// </summary>
    public static bool GiveRewardIfExist() {
        if (Instance != null) {
            return Instance.GiveRewardIfHasIt();
        }
        Debug.Log("Ошибка! NO INSTANCE");
        return false;
    }

    public static void GiveNewRewardSt() {
        if (Instance != null) {
            Instance.GiveNewReward();
        }
        else {
            Debug.Log("Ошибка! NO INSTANCE");
        }
    }

    public bool GiveRewardIfHasIt() {
        if (HaveNotGivedReward()) {
            ShowPopup();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the current level's reward to the pending one first, so a reward that was not collected
    /// carries over into the new popup.
    /// </summary>
    public void GiveNewReward() {
        GenerateNextReward();
        if (HaveNotGivedReward()) {
            ShowPopup();
        }
    }

    /// <summary>
    /// Has a side effect: when either count is nonzero it assigns the pending reward to nextReward,
    /// which ShowPopup and GetReward then use.
    /// </summary>
    private bool HaveNotGivedReward() {
        if (GameConstants.haveToGive.BloodCount != 0 ||
            GameConstants.haveToGive.MoneyCount != 0) {
            nextReward = GameConstants.haveToGive;
            return true;
        }
        return false;
    }

    public Reward GenerateNextReward() {
        // Passes Level - 1 to RewardWillBe. At level 3 with both shop multipliers at 1,
        // RewardWillBe(2) gives blood (1 + 1*1) = 2 and money (1000 + 1500*1) = 2500.
        var baseReward = RewardWillBe(GameConstants.Level - 1);
        int money = baseReward.MoneyCount;
        int blood = baseReward.BloodCount;

        // Accumulates instead of replacing, so two uncollected level-ups give the sum of both
        // rewards.
        if (GameConstants.haveToGive.MoneyCount != 0 ||
            GameConstants.haveToGive.BloodCount != 0) {
            money += GameConstants.haveToGive.MoneyCount;
            blood += GameConstants.haveToGive.BloodCount;
        }
        GameConstants.haveToGive = new Reward(blood, money, false);
        return GameConstants.haveToGive;
    }

    public static Reward RewardWillBe(int level) {
        return new Reward {
            BloodCount = (AlienBloodRewardStart + 
                          AlienBloodRewardIncrease * (level - 1)) * GameConstants.Shop.AlienBloodMultiplier,
            MoneyCount = (MoneyRewardStart + 
                          MoneyRewardIncrease * (level - 1)) * GameConstants.Shop.MoneyMultiplier
        };
    }

    public void ShowPopup() {
        ShowResultButtons();
        // Clears the doubled flag from any earlier popup, so ShowResultButtons offers the double
        // button again unless nextReward was already doubled.
        showDoubleIncome = false;

        SetTextBoxes(nextReward);

        popupWindow.SetActive(true);
        
        MoveExtension.SmoothMove(popupWindow.transform, rewardWindowOpenedPosition.transform,
            GameConstants.MovePanelTime);
        rewardWindowDoesNotTouchAnyElse.SmoothChangeTransparency(popupWindow.transform,
            rewardWindowOpenedPosition.transform, GameConstants.DefaultMaxTransparency);

        ControlButtons();
    }

    public void GetReward() {
        nextReward.Get();
        
        ClosePopupWindow();
    }

    public void GetDoubleReward() {
        ShowAdvForDoubleIncome();
    }

    /// <summary>
    /// The panel is deactivated only after the fade to zero finishes, through the CloseNow
    /// callback.
    /// </summary>
    public void ClosePopupWindow() {
        MoveExtension.SmoothMove(popupWindow.transform, rewardWindowClosedPosition.transform,
            GameConstants.MovePanelTime);
        rewardWindowDoesNotTouchAnyElse.SmoothChangeTransparency(popupWindow.transform,
            rewardWindowClosedPosition.transform, 0f, CloseNow);
    }

    void CloseNow() {
        popupWindow.SetActive(false);
    }

    private void ControlButtons() {

    }

    /// <summary>
    /// Each text's grandparent is treated as the button root. After doubling only the OK button is
    /// visible, which prevents a second doubling.
    /// </summary>
    void ShowResultButtons(){
        if (showDoubleIncome || nextReward.BeenDoublized) {
            buttonGetText.transform.parent.parent.gameObject.SetActive(false);
            buttonGet2Text.transform.parent.parent.gameObject.SetActive(false);
            buttonOkText.transform.parent.parent.gameObject.SetActive(true);
            ControlButtons();
        } else {
            buttonGetText.transform.parent.parent.gameObject.SetActive(true);
            buttonGet2Text.transform.parent.parent.gameObject.SetActive(true);
            buttonOkText.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    private IEnumerator ShowAdvOnLoad() {
        // Polls once per frame until the rewarded video is loaded. There is no timeout, so the
        // loading circle stays up until then.
        while (!Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)) {
            yield return null;
        }
        Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "RewardedVideo", "LevelRdDoubling");
        loadingCircle.SetActive(false);
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)) {
            _isAdvBegined = true;
            ControlButtons();
            // Callbacks in order: finished watching doubles the reward, cancel clears the started
            // flag, start sends telemetry, and the last does nothing.
            var callbacks = new RewardedVideoCallback(OnFinishWatchRewardedVideo,
                OnAdvBeenCanceled,
                () => { Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "RewardedVideo", "LevelRdDoubling"); },
                () => { });
            Appodeal.setRewardedVideoCallbacks(callbacks);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }

    Coroutine showOnLoadCor;

    private void ShowAdvForDoubleIncome() {
        loadingCircle.SetActive(true);
        // Stops an earlier wait, so repeated taps leave only one coroutine waiting to show the ad.
        if (showOnLoadCor != null) {
            StopCoroutine(showOnLoadCor);
            
        }

        Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "RewardedVideo", "LevelRdDoubling");
        showOnLoadCor = StartCoroutine(ShowAdvOnLoad());
    }

    private void SetTextBoxes(Reward reward) {
        int bloodMake = reward.BloodCount;
        int moneyMake = reward.MoneyCount;

        // Money goes through Utils.MakeNumberBeauty for display formatting, and blood is shown as
        // its plain integer.
        string newMoneyStr = Utils.MakeNumberBeauty(moneyMake);
        popupMoney.text = string.Format(newMoneyStr);

        popupAlienBlood.text = string.Format(bloodMake.ToString());

        buttonGetText.text = LocalizationManager.GetLocalizedValue("Ok");
        buttonGet2Text.text = LocalizationManager.GetLocalizedValue("double");
        buttonOkText.text = LocalizationManager.GetLocalizedValue("Ok");
    }

    private void OnFinishWatchRewardedVideo() {

        showDoubleIncome = true;

        StartAnimateDoubleIncome();
        // Swaps the result buttons right away. The reward itself is doubled only at the end of
        // AnimationPulseCor.
        ShowResultButtons();
        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "RewardedVideo", "LevelRdDoubling");
    }

    private void StartAnimateDoubleIncome() {
        ShowResultButtons();
        StartCoroutine(AnimationPulseCor());
    }

    private void ScrollAllToDouble() {
        TextThrower.Instance.ThrowText(popupMoney.transform.position, "x" + 2, 90);
        popupMoney.Scroll(2, animationTimeUp);
        popupAlienBlood.Scroll(2, animationTimeUp);
    }

    private IEnumerator AnimationPulseCor() {
        // Waits 30 frames before animating the doubling.
        for (int i = 0; i < 30; i++)
            yield return null;
        ScrollAllToDouble();
        Pulsation.Instance.Pulse(popupAlienBlood.transform, animationTimeUp, animationSizeUp, animationTimeDown);
        Pulsation.Instance.Pulse(popupMoney.transform, animationTimeUp, animationSizeUp, animationTimeDown);
        Pulsation.Instance.Pulse(popupAlienBlood.transform.parent, animationTimeUp, animationSizeUp, animationTimeDown);
        Pulsation.Instance.Pulse(popupMoney.transform.parent, animationTimeUp, animationSizeUp, animationTimeDown);
        // Doubles the data and rewrites the texts once the scroll time has passed, so the final
        // labels show the doubled nextReward that GetReward will grant.
        yield return new WaitForSeconds(animationTimeUp);
        nextReward.Doublize();
        SetTextBoxes(nextReward);
    }

    private void OnAdvBeenCanceled() {
        _isAdvBegined = false;
    }
}
