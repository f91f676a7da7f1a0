/*
 * Builds, saves and grants a daily gift of coins, alien blood and capped item counts, and runs the
 * window that shows it. Gift rolls random contents when built and records the income multipliers
 * in force, so the shown coin amount can be worked out again later. Its nine-argument constructor
 * copies values without rolling, which is how doubled previews are made. When enabled, the window
 * loads the saved gift or creates and saves a new one, slides in, and offers a plain claim or a
 * rewarded-video doubling. The static showDoubleIncome flag holds the watched-ad state until
 * GetDoubleOk grants the income twice and the window slides out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToTheTop;
using UnityEngine.UI;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class Gift
{
    /// <summary>
    /// Set only by constructors, with no setter; GetIncome grants this stored amount as is.
    /// </summary>
    protected int _coinsCount;

    protected int _katanasCount;
    protected int _hemletsCount;
    protected int _energyCount;
    protected int _bloodCount;
    /// <summary>
    /// Record of the day-gift base and the three multipliers when the gift was made; SetTextBoxes
    /// feeds them back into SoloveIncomeFromGift to show the amount. These defaults hold only until
    /// SetWasValues or the full constructor overwrites them.
    /// </summary>
    protected int _baseIncomeWas = 1000;
    protected int _moneyMultiplierWas = 1;
    protected int _moneyMultiplier2Was = 1;
    protected float _money_MultWas = 1;

    /// <summary>
    /// Thresholds checked against a roll from Utils.RandomRange(0, 100); a roll at or below the
    /// value grants that kind of item. _otherChance is shared by katana, helmet and energy, each
    /// rolled on its own.
    /// </summary>
    protected int _bloodChance = 50;
    protected int _otherChance = 50;


    /// <summary>
    /// Coins come from the live constants, and SetWasValues then records the same four values, so
    /// the text SetTextBoxes shows matches the coins granted.
    /// </summary>
    public Gift()
    {
        _coinsCount = SoloveIncomeFromGift();
        GenerateRandomGift();
        SetWasValues();
    }

    /// <summary>
    /// A one-argument call binds to this overload rather than the optional-parameter one, so both
    /// chances stay at 50.
    /// </summary>
    public Gift(int coinsCount)
    {
        _coinsCount = coinsCount;
        GenerateRandomGift();
        SetWasValues();
    }

    /// <summary>
    /// Used only when a chance argument is given; any omitted chance defaults to 25 here, not to
    /// the field default of 50.
    /// </summary>
    public Gift(int coinsCount, int bloodChance = 25, int othersChance = 25)
    {
        _bloodChance = bloodChance;
        _otherChance = othersChance;
        _coinsCount = coinsCount;
        GenerateRandomGift();
        SetWasValues();
    }

    /// <summary>
    /// No roll and no record of current constants: every value is taken as given. FillGrid builds
    /// doubled display copies through this.
    /// </summary>
    public Gift(int coinsCount, int bloodCount, int hemletsCount, int katanasCount, int energyCount, int baseIncomeWas, float money_MultWas, int moneyMultiplierWas, int moneyMultiplier2Was)
    {
        _coinsCount = coinsCount;
        _bloodCount = bloodCount;
        _hemletsCount = hemletsCount;
        _katanasCount = katanasCount;
        _energyCount = energyCount;
        _baseIncomeWas = baseIncomeWas;
        _money_MultWas = money_MultWas;
        _moneyMultiplierWas = moneyMultiplierWas;
        _moneyMultiplier2Was = moneyMultiplier2Was;
    }

    public int BaseIncomeWas
    {
        get { return _baseIncomeWas; }
    }

    public int MoneyMultiplierWas
    {
        get { return _moneyMultiplierWas; }
    }

    public int MoneyMultiplier2Was
    {
        get { return _moneyMultiplier2Was; }
    }

    public float Money_MultWas
    {
        get { return _money_MultWas; }
    }

    public int CoinsCount
    {
        get { return _coinsCount; }
    }

    public int BloodsCount
    {
        get { return _bloodCount; }
        set
        {
            _bloodCount = value;
        }
    }

    public int HemletsCount
    {
        get { return _hemletsCount; }
        set
        {
            _hemletsCount = value;
        }

    }

    public int KatanasCount
    {
        get { return _katanasCount; }
        set
        {
            _katanasCount = value;
        }
    }

    public int EnergyCount
    {
        get { return _energyCount; }
        set
        {
            _energyCount = value;
        }
    }

    /// <summary>
    /// Если событие срабатыает, можно начислять
    /// </summary>
    public bool haveBlood
    {
        // True only for a strictly positive count; zero or negative means the item is left out of
        // the grid.
        get { return _bloodCount > 0 ? true : false; }
    }

    /// <summary>
    /// Если событие срабатыает, можно начислять
    /// </summary>
    public bool haveHemlet
    {
        get { return _hemletsCount > 0 ? true : false; }
    }

    /// <summary>
    /// Если событие срабатыает, можно начислять
    /// </summary>
    public bool haveKatana
    {
        get { return _katanasCount > 0 ? true : false; }
    }

    /// <summary>
    /// Если событие срабатыает, можно начислять
    /// </summary>
    public bool haveEnergy
    {
        get { return _energyCount > 0 ? true : false; }
    }

    public static int SoloveIncomeFromGift()
    {
        return SoloveIncomeFromGift(GameConstants.DayGiftMoney, GameConstants.AchievementSkills.Money_Mult, GameConstants.Shop.MoneyMultiplier, GameConstants.Shop.MoneyMultiplier2);
    }

    public static int SoloveIncomeFromGift(int dayGift, float forMedalsMult, int moneyMult, int moneyMult2)
    {
        // A zero base becomes 1000. Example: 1000 × 1.5 × 2 × 1 = 3000, rounded to the nearest
        // whole number before the cast.
        if (dayGift == 0) dayGift = 1000;
        return (int)Mathf.Round((dayGift * forMedalsMult * moneyMult * moneyMult2));
    }


    protected void SetWasValues()
    {
        // Reads the current GameConstants, so it must run in the constructor at the time the gift
        // is made; later changes to the constants do not reach the shown amount.
        _baseIncomeWas = GameConstants.DayGiftMoney;
        _money_MultWas = GameConstants.AchievementSkills.Money_Mult;
        _moneyMultiplierWas = GameConstants.Shop.MoneyMultiplier;
        _moneyMultiplier2Was = GameConstants.Shop.MoneyMultiplier2;
    }

    protected void GenerateRandomGift()
    {
        // All four rolls are made before any grant. Each uses its own random number, so any mix of
        // items can come out.
        int bloodChanceRandom = Utils.RandomRange(0, 100);
        bool generateBlood = bloodChanceRandom <= _bloodChance ? true : false;

        int level, expLeft;
        ChallengeUtils.GetPlayerLevel(out level, out expLeft);

        int katanaChanceRandom = Utils.RandomRange(0, 100);
        bool generateKatana = katanaChanceRandom <= _otherChance ? true : false;

        int helmetChanceRandom = Utils.RandomRange(0, 100);
        bool generateHelmet = helmetChanceRandom <= _otherChance ? true : false;

        int energyChanceRandom = Utils.RandomRange(0, 100);
        bool generateEnergy = energyChanceRandom <= _otherChance ? true : false;

        if (generateBlood)
        {
            // Blood scales with player level, for example level 4 with a multiplier of 10 gives
            // 40.
            _bloodCount = level * GameConstants.Shop.AlienBloodMultiplier;
        }

        // Item amounts use the base slot count here, without the achievement increment that
        // FillGrid and AddIncomeHelper add to their caps.
        if (generateKatana && GameConstants.isKatanaEnabled)
        {
            _katanasCount = HaveToBeInGift(GameConstants.KatanaSlot, GameConstants.Katana);
        }

        if (generateHelmet && GameConstants.isHelmetEnabled)
        {
            _hemletsCount = HaveToBeInGift(GameConstants.HelmetSlot, GameConstants.Helmet);
        }

        if (generateEnergy && GameConstants.isEnergyEnabled)
        {
            _energyCount = HaveToBeInGift(GameConstants.EnergySlot, GameConstants.Energy);
        }
    }

    /// <summary>        
    /// Проверка, хватает ли свободных слотов
    /// </summary>
    /// <param name="slots">Сколько было свободных слотов</param>
    /// <param name="busySlots">Сколько было занято</param>
    /// <returns>True если достаточно слотов</returns>
    protected bool IsEnoughtFreeSlot(int slots, int busySlots)
    {
        // Returns false for no slots, for more busy than total, or for no free slot left; only
        // then can HaveToBeInGift skip its own checks.
        if (slots < 1)
        {
            return false;
        }

        if (busySlots > slots)
        {
            return false;
        }

        int free = slots - busySlots;
        if (free < 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Сколько можно добавить предметов в подарок
    /// </summary>
    /// <returns>Сколько в дарок можно добавить таких предметов</returns>
    protected int HaveToBeInGift(int slots, int busySlots)
    {
        if (!IsEnoughtFreeSlot(slots, busySlots))
        {
            return 0;
        }

        // Gives half the free slots rounded up. Example: 6 slots with 1 busy leaves 5 free, giving
        // 5/2 + 1 = 3; 4 free gives 2; a single free slot gives 1.
        int freeSlots = slots - busySlots;
        if (freeSlots == 1)
        {
            return 1;
        }

        if (freeSlots % 2 == 0)
        {
            return freeSlots / 2;
        }
        else
        {
            return (freeSlots / 2) + 1;
        }
    }

}

public class GiftContaintsWindow : MonoBehaviour
{
    /// <summary>
    /// The gift currently on show, loaded or created in OnEnable and read by every fill, text and
    /// claim step.
    /// </summary>
    private Gift _myGift;

    public GameObject giftPanel;
    public GameObject giftPanelOpenedPosition;
    public GameObject giftPanelClosedPosition;
    /// <summary>
    /// Graphic whose transparency is faded in step with the panel's slide, in on open and out on
    /// close.
    /// </summary>
    public Graphic doesNotTouchAnything;

    public GameObject grid;
    public GameObject giftBox;
    public GameObject money;
    public GameObject loadingCircle;
    public Button buttonGet2;

    public Text header;
    public Text text;
    public Text buttonGetText;
    public Text buttonGet2Text;
    public Text buttonOkText;

    public GiftContaintsElement blood;
    public GiftContaintsElement katana;
    public GiftContaintsElement energy;
    public GiftContaintsElement hemlet;

    /// <summary>
    /// Handle of the repeating button-refresh coroutine; null means none is running.
    /// </summary>
    protected Coroutine _slowUpdate;
    /// <summary>
    /// True from the moment an ad is shown until cancel or the next enable; while true the double
    /// button is not interactable.
    /// </summary>
    protected bool _isAdvBegined = false;
    /// <summary>
    /// Once-per-opening guards for the loaded and requested telemetry events, cleared by
    /// ResetFlags.
    /// </summary>
    protected bool _onLoadSent = false;
    protected bool _onRequestSent = false;
    /// <summary>
    /// Static, so it outlives disabling the window: set when the video is watched and cleared by
    /// GetDoubleOk.
    /// </summary>
    public static bool showDoubleIncome = false;


    private void OnEnable()
    {
        loadingCircle.SetActive(false);
        _isAdvBegined = false;
        // The gift must be in place before SetTextBoxes and FillGrid below read it.
        InitNewGift();
        ShowResultButtons();

        // With a watched ad pending, the panel is left as it was: no slide, no refill, and the
        // refresh loop is not started again.
        if (showDoubleIncome)
        {
        }
        else
        {
            ResetFlags();
            StartStopSlowUpdate(true);
            CalculateAchievements.Calculate(string.Empty);
            SetTextBoxes(_myGift);
            FillGrid(_myGift);
            MakeBeforeOpen();

            // Slide and fade run at the same time toward the opened position.
            giftPanel.transform.SmoothMove(giftPanelOpenedPosition.transform, GameConstants.MovePanelTime);
            doesNotTouchAnything.SmoothChangeTransparency(
                    giftPanel.transform,
                    giftPanelOpenedPosition.transform,
                    GameConstants.DefaultMaxTransparency);
        }
    }

    private void SendRequestTelemetry()
    {
        if (_onRequestSent == false)
        {
            _onRequestSent = true;
            Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "RewardedVideo", "GiftDoubling");
        }
    }

    private void SendLoadedTelemetry()
    {
        // The loaded event is sent only when Appodeal reports the video can be shown, and at most
        // once until ResetFlags.
        if (_onLoadSent == false && Appodeal.canShow(Appodeal.REWARDED_VIDEO))
        {
            _onLoadSent = true;
            Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "RewardedVideo", "GiftDoubling");
        }
    }

    private void ResetFlags()
    {
        _isAdvBegined = false;
        _onLoadSent = false;
        _onRequestSent = false;
    }

    private void OnDisable()
    {
        // Stops the refresh loop so the next OnEnable starts a new one.
        StartStopSlowUpdate(false);
    }

    private void MakeBeforeOpen()
    {
        // Main menu panels are closed while the gift window is open and reopened by
        // MakeBeforeClose when it closes.
        if (MainMenu.Instance != null)
        {
            MainMenu.Instance.ClosePanels(true);
        }
    }

    private void MakeBeforeClose()
    {
        if (MainMenu.Instance != null)
        {
            MainMenu.Instance.OpenPanels(true);
        }
    }

    /// <summary>
    /// Запуск или остановка цикла медленной прорисывки UI 
    /// </summary>
    /// <param name="start"></param>
    private void StartStopSlowUpdate(bool start)
    {
        if (start)
        {
            if (_slowUpdate == null)
            {
                _slowUpdate = StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime));
            }
        }
        else
        {
            if (_slowUpdate != null)
            {
                StopCoroutine(_slowUpdate);
            }
            // Cleared even when nothing was running, because a stale handle would make the null
            // check above skip starting the loop.
            _slowUpdate = null;
        }
    }

    /// <summary>
    /// Регулярное обновление окна
    /// </summary>
    private IEnumerator SlowUpdate(float delay)
    {
        // Runs until stopped, refreshing once right away and then every delay seconds.
        while (true)
        {
            ControlButtons();
            yield return new WaitForSeconds(delay);
        }
    }

    private void ControlButtons()
    {
        buttonGet2.interactable = _isAdvBegined ? false : true; //При показе рекламы нельзя начислять бонус
    }

    private void ShowResultButtons()
    {
        // Each label's grandparent object is toggled: after a watched ad only OK shows; otherwise
        // the get and double buttons show.
        if (showDoubleIncome)
        {
            buttonGetText.transform.parent.parent.gameObject.SetActive(false);
            buttonGet2Text.transform.parent.parent.gameObject.SetActive(false);
            buttonOkText.transform.parent.parent.gameObject.SetActive(true);
        }
        else
        {
            buttonGetText.transform.parent.parent.gameObject.SetActive(true);
            buttonGet2Text.transform.parent.parent.gameObject.SetActive(true);
            buttonOkText.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    public void GetDoubleOk()
    {
        // Cleared before GetIncome closes the window, so the next enable goes through the normal
        // opening path.
        showDoubleIncome = false;
        GetIncome(isDouble: true);
    }

    private void InitNewGift()
    {
        // The gift is saved as soon as it is created, so reopening shows the same rolled contents
        // until it is claimed and ClearGift removes it.
        _myGift = SaveLoadData.LoadGift();
        if (_myGift == null)
        {
            _myGift = new Gift();
            SaveLoadData.SaveGift(_myGift);
        }
    }

    private IEnumerator StartAnimateDoubleIncome()
    {
        //Крутим анимацию пока не прогрузится надпись Ок
        for (int i = 0; i < 30; i++)
        {
            yield return null;
        }
        buttonGetText.transform.parent.parent.gameObject.SetActive(false);
        buttonGet2Text.transform.parent.parent.gameObject.SetActive(false);
        buttonOkText.transform.parent.parent.gameObject.SetActive(true);
        ScrollAllToDouble();
        // The five zooms run in parallel, one each for the four items and the money display.
        StartCoroutine(AnimationGameObjectZoom(blood.gameObject));
        StartCoroutine(AnimationGameObjectZoom(hemlet.gameObject));
        StartCoroutine(AnimationGameObjectZoom(katana.gameObject));
        StartCoroutine(AnimationGameObjectZoom(energy.gameObject));
        StartCoroutine(AnimationGameObjectZoom(money.gameObject));
    }

    private void ScrollAllToDouble()
    {
        // An "x2" text is thrown at the money label, then that label and the four item labels
        // scroll by 2 over timeToScale.
        TextThrower.Instance.ThrowText(text.transform.position, "x" + 2);
        text.Scroll(2, timeToScale);
        blood.text.Scroll(2, timeToScale);
        katana.text.Scroll(2, timeToScale);
        hemlet.text.Scroll(2, timeToScale);
        energy.text.Scroll(2, timeToScale);
    }

    private IEnumerator AnimationGameObjectZoom(GameObject go)
    {
        // Grows to scaleFactor, swaps in the doubled values while enlarged, then shrinks back to
        // 1. Each of the five runs doubles from _myGift again, so the shown values never compound.
        Tween.ScaleTo(go, new Vector3(scaleFactor, scaleFactor, scaleFactor), timeToScale, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(timeToScale);
        FillGrid(_myGift, isDouble: true);
        SetTextBoxes(_myGift, isDouble: true);
        Tween.ScaleTo(go, new Vector3(1, 1, 1), timeToScale, Tween.EaseType.CubeIn);
    }

    private void FillGrid(Gift gift, bool isDouble = false)
    {
        int activeSlots = 0;

        int maxKatana = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
        int maxHelmet = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
        int maxEnergy = GameConstants.EnergySlot;

        // The doubled copy also doubles BaseIncomeWas, while the multipliers are kept unchanged.
        gift = isDouble ? new Gift(gift.CoinsCount * 2, gift.BloodsCount * 2, gift.HemletsCount * 2, gift.KatanasCount * 2, gift.EnergyCount * 2,
                    gift.BaseIncomeWas * 2, gift.Money_MultWas, gift.MoneyMultiplierWas, gift.MoneyMultiplier2Was) : gift;

        // Blood has no slot cap check; the three items also need a cap above zero to be shown.
        if (gift.haveBlood)
        {
            blood.Init(gift.BloodsCount.ToString());
            activeSlots++;
        }
        else
        {
            blood.Init();
        }

        if (gift.haveKatana && maxKatana > 0)
        {
            katana.Init(gift.KatanasCount.ToString());
            activeSlots++;
        }
        else
        {
            katana.Init();
        }

        if (gift.haveEnergy && maxEnergy > 0)
        {
            energy.Init(gift.EnergyCount.ToString());
            activeSlots++;
        }
        else
        {
            energy.Init();
        }

        if (gift.haveHemlet && maxHelmet > 0)
        {
            hemlet.Init(gift.HemletsCount.ToString());
            activeSlots++;
        }
        else
        {
            hemlet.Init();
        }
    }

    private void SetTextBoxes(Gift gift, bool isDouble = false)
    {
        // The amount comes from the recorded values, not from CoinsCount. Example: base 1000
        // doubled to 2000, × 1.5 × 2 × 1 gives 6000.
        int baseIncomeWas = isDouble ? gift.BaseIncomeWas * 2 : gift.BaseIncomeWas;
        float money_MultWas = gift.Money_MultWas;
        int moneyMultiplierWas = gift.MoneyMultiplierWas;
        int moneyMultiplier2Was = gift.MoneyMultiplier2Was;

        header.text = LocalizationManager.GetLocalizedValue("Main_DailyGift_Box_Header");
        int moneyIncome = Gift.SoloveIncomeFromGift(baseIncomeWas, money_MultWas, moneyMultiplierWas, moneyMultiplier2Was);
        string countAsString = Utils.MakeNumberBeauty(moneyIncome);
        text.text = string.Format(countAsString);
        buttonGetText.text = LocalizationManager.GetLocalizedValue("Ok");
        buttonGet2Text.text = LocalizationManager.GetLocalizedValue("double");
        buttonOkText.text = LocalizationManager.GetLocalizedValue("Ok");

    }

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        // Escape closes the window only while ExtensionCloseable reports it as the active one.
        if (Input.GetKeyDown(KeyCode.Escape) && ExtensionCloseable.AmIActive(gameObject))
        {
            StartDeactivateWindowProcess();
        }
    }

    public void GetGift()
    {
        GetIncome();
    }

    public void GetDoubleGift()
    {
        ShowAdvForDoubleIncome();
    }

    private void DeleteGift()
    {
        SaveLoadData.ClearGift();
    }

    private void GetIncome(bool isDouble = false)
    {
        // Resets the speed-up flag, sets the next gift time and updates the day-gift money, all
        // before granting. The grant reads _myGift's stored counts, so these updates do not change
        // it.
        GameConstants.GiftBeenSpeededUp = false;
        SaveLoadData.SaveGiftBeenSpeededUp();

        SaveLoadData.SetNextDayGiftTime();
        SaveLoadData.UpdateDayGiftMoney();

        if (isDouble)
        {
            // Two full grants: coins and blood are thrown twice, and items are capped on each
            // pass. With a cap of 5, 3 owned and a gift of 2, the first pass gives 5 and the
            // second stays at 5.
            AddIncomeHelper(_myGift.CoinsCount, _myGift.BloodsCount, _myGift.KatanasCount, _myGift.EnergyCount, _myGift.HemletsCount);
            AddIncomeHelper(_myGift.CoinsCount, _myGift.BloodsCount, _myGift.KatanasCount, _myGift.EnergyCount, _myGift.HemletsCount);
        }
        else
        {
            AddIncomeHelper(_myGift.CoinsCount, _myGift.BloodsCount, _myGift.KatanasCount, _myGift.EnergyCount, _myGift.HemletsCount);
        }

        // Data is saved before the stored gift is cleared, so the next opening creates a new one.
        SaveLoadData.SaveData();
        DeleteGift();
        DailyGifts.Instance.UpdateState();
        StartDeactivateWindowProcess();

        // The gift box is hidden and can no longer be clicked after the claim.
        giftBox.GetComponent<Image>().enabled = false;
        giftBox.GetComponent<Button>().enabled = false;
    }

    private void StartDeactivateWindowProcess()
    {
        // Main menu panels reopen at once; the window is switched off only when the fade-out calls
        // DeactivateWindow at its end.
        MakeBeforeClose();
        giftPanel.transform.SmoothMove(giftPanelClosedPosition.transform, GameConstants.MovePanelTime);
        doesNotTouchAnything.SmoothChangeTransparency(
            giftPanel.transform,
            giftPanelClosedPosition.transform,
            GameConstants.DefaultMinTransparency, DeactivateWindow);
    }

    /// <summary>
    /// Выключить окно, вызывается в конце эффекта плавного закрытия
    /// </summary>
    private void DeactivateWindow()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Даёт доход пользователю и анимирует его
    /// </summary>
    /// <param name="money">Деньги</param>
    /// <param name="bloodC">Алиенский порошок</param>
    /// <param name="katana">Катаны</param>
    /// <param name="energy">Энергия</param>
    /// <param name="helmet">Шлем</param>
    private void AddIncomeHelper(int money, int bloodC, int katana, int energy, int helmet)
    {
        // Caps include the achievement slot increment for katanas and helmets, but not for energy.
        int maxKatana = GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;
        int maxHelmet = GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;
        int maxEnergy = GameConstants.EnergySlot;

        Vector3 txtPosition = text.transform.position;
        Vector3 bloodPos = blood.transform.position;
        Thrower.Instance.ThrowCoins(money, txtPosition, true);
        Thrower.Instance.ThrowBloods(bloodC, bloodPos, true);

        // Example: cap 5, 4 owned, gift 2 gives 6 > 5, so the count is set to 5 instead of 6.
        if (GameConstants.Katana + katana > maxKatana)
        {
            GameConstants.Katana = maxKatana;
        }
        else
        {
            GameConstants.Katana += katana;
        }

        if (GameConstants.Energy + energy > maxEnergy)
        {
            GameConstants.Energy = maxEnergy;
        }
        else
        {
            GameConstants.Energy += energy;
        }

        if (GameConstants.Helmet + helmet > maxHelmet)
        {
            GameConstants.Helmet = maxHelmet;
        }
        else
        {
            GameConstants.Helmet += helmet;
        }
    }

    #region Работа с рекламой

    /// <summary>
    /// Показываем видео для двойного дохода
    /// </summary>
    private void ShowAdvForDoubleIncome()
    {
        loadingCircle.SetActive(true);
        SendRequestTelemetry();
        // Any earlier polling coroutine is stopped first, so repeated taps never leave two of them
        // waiting to show the video.
        if (showOnLoadCor != null)
        {
            StopCoroutine(showOnLoadCor);
        }
        showOnLoadCor = StartCoroutine(ShowAdvOnLoad());
    }

    private Coroutine showOnLoadCor;

    private IEnumerator ShowAdvOnLoad()
    {
        // Polls every frame with no timeout; the spinner stays up until the video loads.
        while (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO) == false)
        {
            yield return null;
        }
        loadingCircle.SetActive(false);
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            SendLoadedTelemetry();
            // The flag is set and buttons refreshed at once, rather than at the next refresh tick.
            _isAdvBegined = true;
            ControlButtons();
            // Callbacks are registered just before showing the video, so completion, cancel, start
            // and expiry reach this window.
            RewardedVideoCallback rewCallback = new RewardedVideoCallback(OnFinishWatchRewardedVideo, OnAdvBeenCanceled, OnBeginRewardedVideo, OnRewardedVideoExpired);
            Appodeal.setRewardedVideoCallbacks(rewCallback);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }

    private void OnFinishWatchRewardedVideo()
    {
        // Sets the static flag, then plays the doubling animation; the actual grant waits for
        // GetDoubleOk.
        showDoubleIncome = true;
        StartCoroutine(StartAnimateDoubleIncome());
        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "RewardedVideo", "GiftDoubling");
    }

    private void OnAdvBeenCanceled()
    {
        // Makes the double button interactable again at the next refresh tick.
        _isAdvBegined = false;
    }

    private void OnBeginRewardedVideo()
    {
        Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "RewardedVideo", "GiftDoubling");
    }

    private void OnRewardedVideoExpired()
    {
    }
    #endregion

    /// <summary>
    /// Отобразить таймер следующей награды
    /// </summary>
    public void ShowClockText()
    {
        // Minutes are split into hours and remaining minutes: 135 gives 2 hours and 15 minutes.
        int minutes = SaveLoadData.GetDayGift();
        int hours = minutes / 60;
        int minutesInHourLeft = minutes - (hours * 60);

        header.text = LocalizationManager.GetLocalizedValue("Main_DailyGift_Clock_Header");
        text.text = string.Format(LocalizationManager.GetLocalizedValue("Main_DailyGift_Clock_Text"), hours, minutesInHourLeft);
    }

    /// <summary>
    /// The doubling zoom grows to 110% over 0.3 seconds, and shrinks back over the same time.
    /// </summary>
    private float scaleFactor = 1.1f;
    private float timeToScale = 0.3f;
}
