/*
 * Keeps the game's process-wide state in static fields, grouped by nested static classes:
 * current-run state, saved progress, shop, tutorial, statistics, the chosen character's parameters
 * and worn equipment. A few setters write through to storage as a side effect: Experience saves
 * and then fires level-milestone analytics, MeatGrinderCount and TraderCoefficient write to
 * SPlayerPrefs, and replacing the attracted-users list saves it. WearbaleItems loads its item and
 * skill catalog from JSON resources the first time any of its accessors is used, and only then
 * restores saved worn and bought items. ResetGameData wipes lasting progress and ends by calling
 * ClearGameData, which resets only the fields that belong to one run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ToTheTop;
using Facebook.Unity;
using static GameConstants.Ads;

/// <summary>
/// Глобальная статическая библиотека параметров
/// </summary>
public static class GameConstants
{
    /// <summary>
    /// Конфигурация сервера
    /// </summary>
    public static string SERVER_ADDR = "https://game-server.example/api/";
    public static string InstallReferrer; // { get; set; }

    public static Dictionary<string, AudioClip> SoundsDictionary = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Written as key=value pairs joined by &amp;, the same form Ads.ExperimentReferrer continues
    /// because it starts with &amp;.
    /// </summary>
    public static string DefaultInstallReferrer = "utm_source=google-play&utm_medium=organic";

    /// <summary>
    /// Кто привел машку
    /// </summary>
    public static string MyReffererParent; // { get; set; }
    /// <summary>
    /// последний открытый лвл
    /// </summary>
    public static int lastLevel;
    /// <summary>
    /// последний опыт
    /// </summary>
    public static int lastExpCount;

    private static bool _getRewardForShareLikeChild = false;
    /// <summary>
    /// A plain wrapper over its backing field: unlike the neighbouring properties, setting it
    /// writes nothing to storage.
    /// </summary>
    public static bool getRewardForShareLikeChild
    {
        get { return _getRewardForShareLikeChild; }
        set { _getRewardForShareLikeChild = value; }
    }
    private static List<string> _getRewardForThisAttractedUsers;
    public static List<string> getRewardForThisAttractedUsers
    {
        get { return _getRewardForThisAttractedUsers; }
        // SaveAttractedUsers runs only when a list was already held and the new value is a
        // different reference. Going from null to the first list stores it without saving.
        // Assigning the same list again, or changing its contents in place, saves nothing.
        // Assigning null over an existing list does save.
        set
        {
            if (_getRewardForThisAttractedUsers != null && _getRewardForThisAttractedUsers != value)
            {
                _getRewardForThisAttractedUsers = value;
                SaveLoadData.SaveAttractedUsers();
            }
            else
            {
                _getRewardForThisAttractedUsers = value;
            }
        }
    }

    /// <summary>
    /// Время обновления любых абстрактных компонентов
    /// </summary>
    public static float SlowUpdateTime = 0.2f;
    /// <summary>
    /// Время на миграцию всплывающих панелей
    /// </summary>
    public static float MovePanelTime = 0.2f;

    /// <summary>
    /// Параметры для ENEMY
    /// </summary>
    public static float InsectMoveSpeed = 0.5f;
    /// <summary>
    /// The opacity range is 0 to 0.7, with the minimum below the maximum.
    /// </summary>
    public static float DefaultMaxTransparency = 0.7f;
    public static float DefaultMinTransparency = 0f;
    /// <summary>
    /// Этаж на котором стоит машка в данный момент
    /// </summary>
    public static int DefaultFloor = 8;
    /// <summary>
    /// Это расчетный этаж, на который при старте необходимо сгенерить объекты
    /// </summary>
    public static int MaxGeneratedFloor = DefaultFloor;
    /// <summary>
    /// Максимально посещенный этаж
    /// </summary>
    public static int MaxFloor = 1;
    /// <summary>
    /// Максимальный рекорд
    /// </summary>
    public static int BestFloor = 1;
    /// <summary>
    /// На каком этаже прекратить вываливаться объектам
    /// </summary>
    public static int FirstFloor = 5;
    /// <summary>
    /// Состояние мира, может генериться или нет данный Enemy
    /// </summary>
    public static Dictionary<string, bool> EnemyRules = new Dictionary<string, bool>();
    /// <summary>
    /// Игры за кого?
    /// </summary>
    public static int ActivePlayer = -1;
    /// <summary>
    /// Если TruckMan на данном этаже
    /// </summary>
    public static int TruckManFloor = 30;
    /// <summary>
    /// Если Scosser на данном этаже
    /// </summary>
    public static int ScosserFloor = 15;
    /// <summary>
    /// Играть ли мелодию при движении вверх
    /// </summary>
    public static bool isBestFloorSound = false;
    /// <summary>
    /// Отображение любых отладок, включая Log
    /// </summary>
    public static bool DebugMode = false;
    /// <summary>
    /// Нужно ли тестировать приложение
    /// </summary>
    public static bool Benchmark = false;

    public static bool SendStatsIfCheater = false;

    public static bool GiftBeenSpeededUp = false;
    public static bool hasMainMenuGift = false;
    /// <summary>
    /// Both gift times hold a DateTime packed by ToBinary. hasShopGift decodes LastShopGiftTime
    /// with DateTime.FromBinary, so 0 here stands for a moment far in the past.
    /// </summary>
    public static long LastGiftTime = 0;
    public static long LastShopGiftTime = 0;
    public static int DayGiftMoney = 0;

    private static int _Experience = 0;
    /// <summary>
    /// Every assignment saves and re-checks telemetry, even when the value is unchanged. A compound
    /// update such as Experience += 5 therefore saves exactly once. The value is stored before
    /// SaveExperience and CheckLevelTelemetry run, so anything they read from Experience already
    /// sees it.
    /// </summary>
    public static int Experience {
        get {
				        return _Experience; }
        set {
            _Experience = value;
            SaveLoadData.SaveExperience();
            CheckLevelTelemetry();
        }
    }

    public static Reward haveToGive = new Reward();
    /// <summary>
    /// ClearGameData zeroes AB1ResCount, AB2ResCount and AdsResCount every run, and Tutorial.Clear
    /// zeroes the two ResurrectedAdBeen counters. AdditionalExp is not reset by either.
    /// </summary>
    public static int AdditionalExp = 0;
    public static int AB1ResCount = 0;
    public static int AB2ResCount = 0;
    public static int AdsResCount = 0;
    public static int ResurrectedAdBeenNedeedCount = 0;
    public static int ResurrectedAdBeenAvailableCount = 0;
    /// <summary>
    /// Checks four milestones, levels 2, 3, 10 and 15, in the same way. The matching flag is read
    /// from SPlayerPrefs once, while it is still null. If the milestone was not yet sent and Level
    /// has reached it, the event is reported, the flag is set and the flag is saved. Because the
    /// tests use &gt;=, several milestones can fire in one call: a jump from level 1 to 12 reports
    /// 2, 3 and 10 together. Level is recomputed on every read, up to four times per call.
    /// </summary>
    private static void CheckLevelTelemetry() {
        if (twoLevelBeenSent == null)
        {
            // Any stored value other than 0 counts as already sent, and a missing key reads as 0,
            // meaning not sent.
            twoLevelBeenSent = SPlayerPrefs.GetInt("twoLevelBeenSent", 0) == 0 ? false : true;
        }
        if (twoLevelBeenSent == false && twoLevelBeenSent != null && Level >= 2)
        {
            twoLevelBeenSent = true;
            AppMetrica.Instance.ReportEvent("Get level 2");
            Facebook.Unity.FB.LogAppEvent("Get level 2");
            // Saving 1 makes later sessions load true, so a milestone is reported at most once per
            // stored prefs.
            SPlayerPrefs.SetInt("twoLevelBeenSent", twoLevelBeenSent == true ? 1 : 0);
        }

        if (thirdLevelBeenSent == null)
        {
            thirdLevelBeenSent = SPlayerPrefs.GetInt("thirdLevelBeenSent", 0) == 0 ? false : true;
        }
        if (thirdLevelBeenSent == false && thirdLevelBeenSent != null && Level >= 3)
        {
            thirdLevelBeenSent = true;
            AppMetrica.Instance.ReportEvent("Get level 3");
            Facebook.Unity.FB.LogAppEvent("Get level 3");
            SPlayerPrefs.SetInt("thirdLevelBeenSent", thirdLevelBeenSent == true ? 1 : 0);
        }

        if (tenthLevelBeenSent == null)
        {
            tenthLevelBeenSent = SPlayerPrefs.GetInt("tenthLevelBeenSent", 0) == 0 ? false : true;
        }
        if (tenthLevelBeenSent == false && tenthLevelBeenSent != null && Level >= 10)
        {
            tenthLevelBeenSent = true;
            AppMetrica.Instance.ReportEvent("Get level 10");
            Facebook.Unity.FB.LogAppEvent("Get level 10");
            SPlayerPrefs.SetInt("tenthLevelBeenSent", tenthLevelBeenSent == true ? 1 : 0);
        }

        if (fifteenthLevelBeenSent == null)
        {
           fifteenthLevelBeenSent = SPlayerPrefs.GetInt("fifteenthLevelBeenSent", 0) == 0 ? false : true;
        }
        if (fifteenthLevelBeenSent == false && fifteenthLevelBeenSent != null && Level >= 15)
        {
            // Unlike the lower milestones, level 15 is reported only to AppMetrica and not through
            // Facebook.
            fifteenthLevelBeenSent = true;
            AppMetrica.Instance.ReportEvent("Get level 15");
            SPlayerPrefs.SetInt("fifteenthLevelBeenSent", fifteenthLevelBeenSent == true ? 1 : 0);
        }
    }
    /// <summary>
    /// Three states: null means not yet read from SPlayerPrefs in this session, false means read
    /// and not sent, true means sent.
    /// </summary>
    private static bool? twoLevelBeenSent, thirdLevelBeenSent, tenthLevelBeenSent, fifteenthLevelBeenSent;

    /// <summary>
    /// Computed on every read by ChallengeUtils.GetPlayerLevel, with a trailing argument of 0. The
    /// progress output is thrown away and nothing is cached.
    /// </summary>
    public static int Level {
        get {
            int level = 0;
            int progress;
            ChallengeUtils.GetPlayerLevel(out level, out progress, 0);
            return level;
        }
    }

    public static class Ads
    {
        /// <summary>
        /// none is -1, so the experiment values after it count up from 0, with expads1_floor500
        /// being 0.
        /// </summary>
        public enum Experiment
        {
            none = -1,
            expads1_floor500,
            expads1_floor250,
            expads1_deads5,
            expads1_noAds,
            expads2_floor100,
            expads2_floor250,
            expads2_deads5,
            expads2_noAds,
            expads3_floor100,
            expads3_floor1005d,
            expads3_deads5,
        };

        /// <summary>
        /// Оставить фиксированным для набора статистики 
        /// </summary>
        public static Experiment experimentID = Experiment.expads3_floor1005d;
        /// <summary>
        /// Starts with &amp; so that it can be joined onto a query string such as
        /// DefaultInstallReferrer.
        /// </summary>
        public static string ExperimentReferrer = "&utm_experiment=";
        /// <summary>
        /// Neither counter is reset by ResetGameData or ClearGameData.
        /// </summary>
        public static int FloorCntr = 0;
        public static int DeadsCntr = 0;
    }

    /// <summary>
    /// none is the first value, so it is 0 and also the enum's default.
    /// </summary>
    public enum Experiment2 {
        none,
        energy8,
        swordHelmet,
        everyTutorial
    };
    public static Experiment2 experiment2ID = Experiment2.none;

    public static bool BadPlayerPassTutorialBeenShowed = false;
    public static bool HowToPlayBeenShowed = false;


    /// <summary>
    /// Holds three collections: the catalog of every wearable item and skill, the items the player
    /// owns, and the item worn in each slot. The public accessors call InitIfNeeded first, so the
    /// catalog is loaded before any of them is used.
    /// </summary>
    public static class WearbaleItems
    {
        /// <summary>
        /// Paths under a Resources folder, read as TextAssets by Resources.Load in LoadSkillData.
        /// </summary>
        private static string pathToItemSkillsData = "JsonData/ItemSkills";
        private static string pathToWearableItems = "JsonData/WearableItems";
        public static List<WearableItem> allExistingItems = new List<WearableItem>();
        /// <summary>
        /// Starts with two owned items built here with empty skill lists. These are separate
        /// objects from the catalog items LoadSkillData creates later with the same ids.
        /// </summary>
        private static List<WearableItem> allBuyedItems = new List<WearableItem>() { new WearableItem("Katana", "leftarm", new List<ISkill>()), new WearableItem("HelmetAF", "head", new List<ISkill>()) };
        private static List<ItemSkill> allExistingItemSkills = new List<ItemSkill>();
        /// <summary>
        /// Keyed by slot name, so each slot holds at most one item and WearOn replaces whatever was
        /// there.
        /// </summary>
        private static Dictionary<string, WearableItem> _puttedOnItems = new Dictionary<string, WearableItem>();
        /// <summary>
        /// Rebuilt from scratch on every read of activeSkills.
        /// </summary>
        private static List<ItemSkill> activeSkillsl;

        /// <summary>
        /// Returns a new list with the two slot names on each call. Callers may change it without
        /// affecting anything else.
        /// </summary>
        public static List<string> PlacesToWear {
            get {
                InitIfNeeded();
                return new List<string>() { "head", "leftarm"};
            }
        }

        /// <summary>
        /// Returns the live dictionary, so a change made through it skips SaveWearedItems.
        /// </summary>
        public static Dictionary<string, WearableItem> PuttedOnItems {
            get {
                InitIfNeeded();
                return _puttedOnItems;
            }
        }

        /// <summary>
        /// The live owned list; adding to it directly skips SaveBuyedWearedItems.
        /// </summary>
        public static List<WearableItem> BuyedItems {
            get {
                InitIfNeeded();
                return allBuyedItems;
            }
        }

        /// <summary>
        /// Item skills apply only while PlayerType is the enum's default value; for any other type
        /// an empty list is returned. A worn head item counts only while Helmet is above 0, a
        /// leftarm item only while Katana is above 0, and items in other slots always count. Skills
        /// with the same Id are merged into a single entry. Example: a head item and a leftarm item
        /// both carry skill A, Helmet is 1 and Katana is 0. Only the head item contributes, so A
        /// appears once, unmerged.
        /// </summary>
        public static List<ItemSkill> activeSkills {
            get {
                InitIfNeeded();
                activeSkillsl = new List<ItemSkill>();
                if (Player.PlayerType != default(JsonClasses.PlayerParams.PLAYER_TYPE))
                    return activeSkillsl;
                foreach (WearableItem item in _puttedOnItems.Values) {
                    bool isEnable = true;
                    if (item.SlotName == "head") {
                        if (Helmet <= 0)
                            isEnable = false;
                    } else
                    if (item.SlotName == "leftarm") {
                        if (Katana <= 0)
                            isEnable = false;
                    }
                    if (isEnable) {
                        foreach (ISkill skill in item.Skills) {
                            // The merged result replaces the existing entry at its own index, so
                            // each Id keeps one entry and its position in the list.
                            if (activeSkillsl.Exists(x => x.Id == skill.Id)) {
                                ItemSkill skillItem = activeSkillsl.Find(x => x.Id == skill.Id).Merge((ItemSkill)skill);
                                activeSkillsl[activeSkillsl.FindIndex(x => x.Id == skill.Id)] = skillItem;
                            } else {
                                activeSkillsl.AddIfNotExist((ItemSkill)skill);
                            }
                        }

                        //Есть ли сет, если есть - накидываем сет-бонус,
                        string SetName = item.SetName;
                        // A set counts as complete only when every catalog item with this SetName
                        // is currently worn. The check runs once for each worn piece of the set.
                        List<WearableItem> setItems = allExistingItems.FindAll(x => x.SetName == SetName);
                        bool isSetComplete = true;
                        foreach (WearableItem setItem in setItems) {
                            if (!_puttedOnItems.ContainsValue(setItem))
                                isSetComplete = false;
                        }
                        if (isSetComplete) {
                            // Set skills are added only if they are absent and are never merged,
                            // so wearing two pieces of a complete set does not stack their set
                            // bonus through Merge.
                            foreach (ISkill setSkill in item.SetSkills) {
                                activeSkillsl.AddIfNotExist((ItemSkill)setSkill);
                            }
                        }
                    }
                }
                return activeSkillsl;

            }
        }

        /// <summary>
        /// Does not call InitIfNeeded and saves nothing. An item that Equals one already owned is
        /// ignored.
        /// </summary>
        public static void AddToBuyed(WearableItem item) {
            if (allBuyedItems.Exists(x => x.Equals(item)))
                return;
            allBuyedItems.Add(item);
        }

        /// <summary>
        /// Looks the id up in the catalog, adds the item to the owned list, wears it, and then
        /// saves both lists. WearOn saves worn items once by itself, because save defaults to true.
        /// An id that is not in the catalog changes and saves nothing.
        /// </summary>
        public static void Buy(string id) {
            InitIfNeeded();
            #region buy item
            for (int i = 0; i < allExistingItems.Count; i++) {
                if (allExistingItems[i].Id.Equals(id)) {
                    allBuyedItems.AddIfNotExist(allExistingItems[i]);
                    WearOn(id);
                    SaveLoadData.SaveBuyedWearedItems();
                    return;
                }
            }
            #endregion
        }

        /// <summary>
        /// Puts the catalog item into its own slot, replacing any item already there. An unknown id
        /// does nothing. Passing save as false places the item without writing worn items.
        /// </summary>
        public static void WearOn(string id, bool save = true) {
            InitIfNeeded();
            #region getItemBySlotName
            for (int i = 0; i < allExistingItems.Count; i++) {
                if (allExistingItems[i].Id == id) {
                    _puttedOnItems[allExistingItems[i].SlotName] = allExistingItems[i];
                    if (save)
                        SaveLoadData.SaveWearedItems();
                    return;
                }
            }
            #endregion
        }

        /// <summary>
        /// Takes a slot name, not an item id. Worn items are saved even when the slot was already
        /// empty.
        /// </summary>
        public static void WearOff(string partName) {
            InitIfNeeded();
            _puttedOnItems.Remove(partName);
            SaveLoadData.SaveWearedItems();
        }

        /// <summary>
        /// Skills must be parsed before items, because each item finds its skills by id in
        /// allExistingItemSkills. For an id that is not there, Find returns null. The same
        /// ItemSkill objects are shared between the catalog and every item that lists them.
        /// </summary>
        private static void LoadSkillData() {
            JsonClasses.ItemSkills skillData = JsonUtility.FromJson<JsonClasses.ItemSkills>(Resources.Load<TextAsset>(pathToItemSkillsData).text);
            JsonClasses.WearableItems WearableItems = JsonUtility.FromJson<JsonClasses.WearableItems>(Resources.Load<TextAsset>(pathToWearableItems).text);
            foreach (JsonClasses.ItemSkill skill in skillData.itemSkills) {
                allExistingItemSkills.AddIfNotExist(new ItemSkill(skill.id, skill.degreeOfInfluence, skill.degreeOfInfluence1));
            }
            foreach (JsonClasses.WearableItem item in WearableItems.wearableItems) {
                List<ISkill> skills = new List<ISkill>();
                List<ISkill> setSkills = new List<ISkill>();
                // skills and setSkills are optional in the JSON, and an item without them gets
                // empty lists.
                if (item.skills != null)
                    foreach (JsonClasses.SkillId skill in item.skills) {
                        skills.AddIfNotExist(allExistingItemSkills.Find(x => x.Id == skill.id));
                    }
                if (item.setSkills != null)
                    foreach (JsonClasses.SkillId setSkill in item.setSkills) {
                        setSkills.AddIfNotExist(allExistingItemSkills.Find(x => x.Id == setSkill.id));
                    }
                allExistingItems.AddIfNotExist(new WearableItem(item.id, item.slotName, skills, item.setName, setSkills));
            }
        }

        /// <summary>
        /// Loads only while either catalog list is empty. Nothing in the shown code removes from
        /// these lists, so after a non-empty load this is just a count check. If the JSON holds no
        /// items or no skills, the whole load, including restoring saved state, runs again on every
        /// access. Definitions are loaded before the saved worn and bought items are restored.
        /// </summary>
        public static void InitIfNeeded() {
            if (allExistingItems.Count == 0 || allExistingItemSkills.Count == 0) {
                LoadSkillData();
                SaveLoadData.LoadWearedItems();
                SaveLoadData.LoadBuyedWearedItems();
            }
        }
    }
    /// <summary>
    /// Системные параметры
    /// </summary>
    public static class Settings
    {
        public static bool isDebug = false;
        public static bool isMusicOn = true;
        public static bool isVibraionOn = true;
        public static bool ShowInsection = true;
        public static bool isSfxOn = true;
        public static bool isTipsOn = true;
        public static bool isPushNotificationOn = true;
        public static string Name = string.Empty;
        public static string Language = string.Empty;
        /// <summary>
        /// Resets to defaults, but isVibraionOn, ShowInsection, ShowFpsInTopPanel and needShowTips
        /// keep their current values.
        /// </summary>
        public static void Clear() {
            isDebug = false;
            isMusicOn = true;
            isSfxOn = true;
            isTipsOn = true;
            isPushNotificationOn = true;
            Name = string.Empty;
            Language = string.Empty;
        }
        public static bool ShowFpsInTopPanel;

        public static bool needShowTips;
    }
    public static class Challenges
    {
        public static Dictionary<int, List<JsonClasses.Challenge>> AllChallenges = new Dictionary<int, List<JsonClasses.Challenge>>();
        public static List<JsonClasses.Challenge> ActiveChallenges = new List<JsonClasses.Challenge>();
        /// <summary>
        /// Empties both collections; the dictionary and list objects stay the same instances.
        /// </summary>
        public static void Clear() {
            AllChallenges.Clear();
            ActiveChallenges.Clear();
        }
    }

    /// <summary>
    /// Таблица лидеров 
    /// </summary>
    public static class Leaderboard
    {
        /// <summary>
        /// All three leaderboard enums start at 1, so 0 is not a named value of any of them.
        /// </summary>
        public enum ACTIVE_PLAYER {
            Climber = 1,
            Ninja = 2,
            Builder = 3,
        }

        public enum TIME {
            All = 1,
            Month = 2,
            Week = 3,
        }

        public enum LOCATION {
            World = 1,
            Country = 2,
            City = 3
        }
        public static ACTIVE_PLAYER ActivePlayer = ACTIVE_PLAYER.Climber;
        public static LOCATION Location = LOCATION.Country;
        public static TIME time = TIME.Month;
    }

    /// <summary>
    /// Параметры обучения
    /// </summary>
    public static class Tutorial
    {
        public static bool isComplete = false;
        private static bool _isPaused = false;
        public static bool isTouchDisabled = false;
        public static bool isEnemyOut = true;
        public static int currentStep = 0;
        public static bool isStep1Complete = false;
        public static bool isStep2Complete = false;
        public static bool isStep3Complete = false;
        public static bool isStep4Complete = false;
        public static bool isStep5Complete = false;
        public static bool isStep6Complete = false;
        public static bool isStep7Complete = false;
        public static bool isStep8Complete = false;
        public static bool isStep9Complete = false;
        public static bool isStep10Complete = false;
        public static bool isStep11Complete = false;
        public static bool isStep12Complete = false;
        public static bool potDestroyed = false;
        public static bool isDead = false;
        public static bool isRedLine = false;
        public static bool haveHelmet = false;
        public static bool haveKatana = false;
        public static int getMoneyCountMax = 10;
        public static bool onTheWayFromTutorialToMainMenu = false;

        /// <summary>
        /// Writes Unity's global Time.timeScale, which pauses all scaled time, not just the
        /// tutorial. Unpausing always sets it to 1, so any other scale set elsewhere is lost.
        /// </summary>
        public static bool isPaused {
            get { return _isPaused; }
            set {
                _isPaused = value;
                Time.timeScale = _isPaused ? 0 : 1;
            }
        }
        public static float totalTime = 0;
        public static int deadCntd = 0;
        public static int getMoneyCount = 0;

        /// <summary>
        /// Resets progress through the isPaused property, so it also sets Time.timeScale to 1.
        /// getMoneyCountMax keeps its value.
        /// </summary>
        public static void Clear() {
            GameConstants.ResurrectedAdBeenNedeedCount = 0;
            GameConstants.ResurrectedAdBeenAvailableCount = 0;
            isComplete = false;
            isPaused = false;
            isTouchDisabled = false;
            isEnemyOut = true;
            isStep1Complete = false;
            isStep2Complete = false;
            isStep3Complete = false;
            isStep4Complete = false;
            isStep5Complete = false;
            isStep6Complete = false;
            isStep7Complete = false;
            isStep8Complete = false;
            isStep9Complete = false;
            isStep10Complete = false;
            isStep11Complete = false;
            isStep12Complete = false;
            potDestroyed = false;
            isRedLine = false;
            haveHelmet = false;
            haveKatana = false;
            onTheWayFromTutorialToMainMenu = false;
            isDead = false;
            currentStep = 0;
            totalTime = 0; deadCntd = 0; getMoneyCount = 0;
        }

        /// <summary>
        /// Marks the tutorial complete and steps 1 to 8 done. It sets isPaused to false, so
        /// timeScale becomes 1. Steps 9 to 12, potDestroyed, haveHelmet, haveKatana, currentStep
        /// and the counters keep their values.
        /// </summary>
        public static void Finish() {
            isComplete = true;
            isPaused = false;
            isTouchDisabled = false;
            isEnemyOut = true;
            isStep1Complete = true;
            isStep2Complete = true;
            isStep3Complete = true;
            isStep4Complete = true;
            isStep5Complete = true;
            isStep6Complete = true;
            isStep7Complete = true;
            isStep8Complete = true;

            isRedLine = false;
        }
    }

    public static class Achievements
    {
        public static int ManCntr = 0;
        public static int TitsCntr = 0;
        public static int CatCntr = 0;
        public static int BrickCntr = 0;
        public static int BottleCntr = 0;
        public static int WFPotCntr = 0;
        public static int DeadCntr = 0;

        public static bool FirstKatana = false;
        public static bool FirstHelmet = false;
        public static bool FirstBlood = false;
        public static bool FirstDestroy = false;
        public static bool TutorialFinished = false;
        public static bool BuyNinja = false;
        public static bool BuyBuilder = false;
        public static bool SuperPlayer = false;

        public static void Clear() {
        }
    }
    public static class Shop {
        public static int EnergyTime = 0;
        public static int ShieldTime = 0;
        public static int MoneyMultiplier = 1;
        public static int MoneyMultiplier2 = 1;
        public static int AlienBloodMultiplier = 1;
        public static int AchPoints = 1;
        public static bool RemoveAds = false;
        public static bool hasReviewGift = true;
        public static bool hasRepostVkGift = true;

        public static bool isPurchacesRestored = false;

        /// <summary>
        /// Не более одного раза в 24 часа
        /// </summary>
        public static bool hasShopGift {
            // True only when the game has loaded, Appodeal can show a rewarded video, and at least
            // 24 whole hours have passed since the saved time. Each read reloads LastShopGiftTime
            // from SPlayerPrefs and overwrites the field. The default "1" decodes to a moment in
            // year 1, so a player who has never claimed the gift gets true. TotalHours is
            // truncated before the comparison: 23.9 hours gives 23 and false. A saved string that
            // is not an integer makes Convert.ToInt64 throw.
            get{
				        if(ToTheTop.SaveLoadData.gameLoaded && AppodealAds.Unity.Api.Appodeal.canShow(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO)/*если рекламы нет вообще, то не отображать подарок*/){
					          int timeCoolDownShopGiftInHours = 24;
					          GameConstants.LastShopGiftTime = Convert.ToInt64(SPlayerPrefs.GetString("GameConstants.LastShopGiftTime", "1"));
					          DateTime savedTime;
					          savedTime = DateTime.FromBinary(GameConstants.LastShopGiftTime);
					          if ((int)DateTime.Now.Subtract(savedTime).TotalHours >= timeCoolDownShopGiftInHours)
					          {
						            return true;
					          }
				        }
				        return false;
            }
        }

        private static int _MeatGrinderCount = 20;
        /// <summary>
        /// The getter returns only the in-memory value, which starts at 20. Every assignment is
        /// written to SPlayerPrefs.
        /// </summary>
        public static int MeatGrinderCount {
            get { return _MeatGrinderCount; }
            set {
                _MeatGrinderCount = value;
                SPlayerPrefs.SetInt("GameConstants.Shop.MeatGrinderCount", _MeatGrinderCount);
            }
        }
        public static int _MeatGrinderDefaultCount = 20;

        private static float _TraderCoefficient = 0;
        /// <summary>
        /// The stored value is a percentage, and the getter returns the matching multiplier:
        /// setting 15 reads back as 0.85, and the initial 0 reads as 1.0. Reading the value and
        /// assigning it back would store 0.85 as a percentage, so always assign percentages.
        /// </summary>
        public static float TraderCoefficient {
            get { return ((100f - _TraderCoefficient) / 100f); }
            set {
                _TraderCoefficient = value;
                SPlayerPrefs.SetFloat("GameConstants.Shop.TraderСoefficient", _TraderCoefficient);
            }
        }

        /// <summary>
        /// Resets timers, multipliers and RemoveAds only. AchPoints, the gift flags,
        /// isPurchacesRestored, MeatGrinderCount and TraderCoefficient are left unchanged.
        /// </summary>
        public static void Clear() {
            EnergyTime = 0;
            ShieldTime = 0;
            MoneyMultiplier = 1;
            MoneyMultiplier2 = 1;
            AlienBloodMultiplier = 1;
            RemoveAds = false;
        }
    }

    /// <summary>
    /// То, что будет учитываться только за одну игру
    /// </summary>
    public static class OneGameStatistics
    {
        public static float GameTime = 0;
        public static int Money = 0;
        public static int AlienBlood = 0;
        public static int KatanasCntr = 0;
        public static int HelmetCntr = 0;
        public static int MoneyBoxCntr = 0;
        public static int SurpriseBoxCntr = 0;
        public static int EnergyCntr = 0;
        public static int ManCntr = 0;
        public static int TitsCntr = 0;
        public static int CatCntr = 0;
        public static int BrickCntr = 0;
        public static int BottleCntr = 0;
        public static int WFPotCntr = 0;

        /// <summary>
        /// Called from ClearGameData, so these per-run counters are reset at the start of every run
        /// and also by a full reset.
        /// </summary>
        public static void Clear() {
            GameTime = 0;
            Money = 0;
            KatanasCntr = 0;
            HelmetCntr = 0;
            MoneyBoxCntr = 0;
            SurpriseBoxCntr = 0;
            EnergyCntr = 0;
            ManCntr = 0;
            TitsCntr = 0;
            CatCntr = 0;
            BrickCntr = 0;
            BottleCntr = 0;
            WFPotCntr = 0;
            AlienBlood = 0;
        }
    }

    public static class Statistics
    {
        public static float GameTime = 0;
        public static int Money = 0;
        public static int GamesCntr = 0;
        public static int TotalFloors = 0;
        public static int KatanasCntr = 0;
        public static int HelmetCntr = 0;
        public static int EnergyCntr = 0;
        public static int BoxCntr = 0;
        public static int GodModeCntr = 0;
        public static int GuardModeCntr = 0;
        public static int EnemyBoxCntr = 0;
        public static int InventoryCntr = 0;
        public static int CrazyMoneyCntr = 0;
        public static int AppStartCntr = 0;

        /// <summary>
        /// Called only from ResetGameData, so these lifetime totals survive ClearGameData.
        /// </summary>
        public static void Clear() {
            AppStartCntr = 0;
            GameTime = 0;
            Money = 0;
            GamesCntr = 0;
            TotalFloors = 0;
            KatanasCntr = 0;
            HelmetCntr = 0;
            EnergyCntr = 0;
            BoxCntr = 0;
            GodModeCntr = 0;
            GuardModeCntr = 0;
            EnemyBoxCntr = 0;
            InventoryCntr = 0;
            CrazyMoneyCntr = 0;
        }
    }

    /// <summary>
    /// Параметры достижений, параметры вычисляются, как мультипликативный бонус
    /// </summary>
    public static class AchievementSkills
    {
        public static float Money_Mult = 1.0f;
        public static float Score_Mult = 1.0f;
        public static int Katana_Slot_Inc = 0;
        public static int Helmet_Slot_Inc = 0;

        /// <summary>
        /// A multiplier of 1 and an increment of 0 are the neutral values, so a cleared bonus has
        /// no effect.
        /// </summary>
        public static void Clear() {
            Money_Mult = 1.0f;
            Score_Mult = 1.0f;
            Katana_Slot_Inc = 0;
            Helmet_Slot_Inc = 0;
        }
    }

    public static class Cheats
    {
        public static bool GodMode = false;
        public static int EnergyPossibility = 0;
        public static int BoxPossibility = 0;

        public static void Clear() {
            GodMode = false;
            EnergyPossibility = 0;
            BoxPossibility = 0;
        }
    }

    /// <summary>
    /// Скорость движения
    /// </summary>
    public static class Speed
    {
        /// <summary>
        /// All three start at 0. ClearGameData resets only ENERGY_SPEED.
        /// </summary>
        public static float DEFAULT_SPEED = 0;
        public static float ENERGY_SPEED = 0;
        public static float DEFAULT_ENERGY_SPEED = 0;
    }

    public static class Weather
    {
        public static float TimeToChange = 5f;
        public static bool isLeftDirection = false;
        public static float TimeStart;
        /// <summary>
        /// Нужно для оптимизации тени меньше перерисовывать
        /// </summary>
        public static bool isShadowEnabled = true;

    }

    /// <summary>
    /// Параметры игрока
    /// </summary>
    public static class Player
    {
        public static string ID;
        /// <summary>
        /// Можно ли выдать катану по любым скиллам
        /// </summary>
        public static bool IsKatanaEnabled = false;
        /// <summary>
        /// Можно ли выдать шлем по любым скиллам
        /// </summary>
        public static bool IsHelmetEnabled = false;
        /// <summary>
        /// activeSkills compares this with default(PLAYER_TYPE); item skills apply only while it
        /// equals that default.
        /// </summary>
        public static JsonClasses.PlayerParams.PLAYER_TYPE PlayerType;
        /// Какой префаб png
        public static string Prefab;
        /// Какой префаб ходьбы
        public static string WalkAnimator;
        /// Какой префаб катаны
        public static string KatanaAnimator;
        /// Какой префаб шлема
        public static string KatanaHelmet;
        /// Какой префаб шлема
        public static string HelmetAnimator;
        /// Какой префаб разрезания
        public static string CutAnimator;
        /// Какой префаб разрезания
        public static string CutHelmetAnimator;
        /// Спрайт какого кадра хотим
        public static int WalkAnimatorMin;
        /// Спрайт какого кадра хотим
        public static int WalkAnimatorMax;
        /// Спрайт какого кадра хотим
        public static int CutAnimatorMin;
        /// Спрайт какого кадра хотим
        public static int CutAnimatorMax;
        /// Справочная информация BoxColiider
        public static float X_Indent;
        /// Справочная информация BoxColiider
        public static float MinPosition;
        /// Справочная информация BoxColiider
        public static float MaxPosition;
        /// Справочная информация BoxColiider
        public static float[] BoxCollider;
        public static string Image_UI_Big;
        public static string Image_UI_small_disabled;
        public static string Image_UI_small_selected;
        public static string Image_UI_small_unselected;
        public static int Index;
        /// <summary>
        /// Filled from param.EndPrice, not from a field called Price.
        /// </summary>
        public static int Price;
        /// <summary>
        /// На этаж
        /// </summary>
        public static float DefaultSpeed;
        public static float DownSpeed;
        public static float UpSpeed;
        public static float AnimationTimeBetweenUp;
        public static float AnimationTimeBetweenDown;
        public static float AnimationTimeBetweenCut;
        public static string Music;
        /// <summary>
        /// Загрузка игрового персонажа
        /// </summary>
        /// <param name="param"></param>
        public static void Set(JsonClasses.PlayerParams param) {
            // Copies each parameter into the static fields. BoxCollider is an array, so it is the
            // same object as param.BoxCollider, and changes through either are visible in both.
            GameConstants.Player.ID = param.ID;
            GameConstants.Player.IsKatanaEnabled = param.IsKatanaEnabled;
            GameConstants.Player.IsHelmetEnabled = param.IsHelmetEnabled;
            GameConstants.Player.PlayerType = param.PlayerType;
            GameConstants.Player.Prefab = param.Prefab;
            GameConstants.Player.WalkAnimator = param.WalkAnimator;
            GameConstants.Player.KatanaAnimator = param.KatanaAnimator;
            GameConstants.Player.KatanaHelmet = param.KatanaHelmet;
            GameConstants.Player.HelmetAnimator = param.HelmetAnimator;
            GameConstants.Player.CutAnimator = param.CutAnimator;
            GameConstants.Player.CutHelmetAnimator = param.CutHelmetAnimator;
            GameConstants.Player.WalkAnimatorMin = param.WalkAnimatorMin;
            GameConstants.Player.WalkAnimatorMax = param.WalkAnimatorMax;
            GameConstants.Player.CutAnimatorMin = param.CutAnimatorMin;
            GameConstants.Player.CutAnimatorMax = param.CutAnimatorMax;
            GameConstants.Player.BoxCollider = param.BoxCollider;
            GameConstants.Player.Image_UI_Big = param.Image_UI_Big;
            GameConstants.Player.Image_UI_small_disabled = param.Image_UI_small_disabled;
            GameConstants.Player.Image_UI_small_selected = param.Image_UI_small_selected;
            GameConstants.Player.Image_UI_small_unselected = param.Image_UI_small_unselected;
            GameConstants.Player.Index = param.Index;
            GameConstants.Player.Price = param.EndPrice;
            GameConstants.Player.DefaultSpeed = param.DefaultSpeed;
            GameConstants.Player.DownSpeed = param.DownSpeed;
            GameConstants.Player.UpSpeed = param.UpSpeed;
            GameConstants.Player.AnimationTimeBetweenUp = param.AnimationTimeBetweenUp;
            GameConstants.Player.AnimationTimeBetweenDown = param.AnimationTimeBetweenDown;
            GameConstants.Player.AnimationTimeBetweenCut = param.AnimationTimeBetweenCut;
            GameConstants.Player.X_Indent = param.X_Indent;
            GameConstants.Player.MinPosition = param.MinPosition;
            GameConstants.Player.MaxPosition = param.MaxPosition;
            GameConstants.Player.Music = param.Music;
        }
    }
    /// <summary>
    /// Включить или выключить любые эффекты для экономии ресурсов
    /// </summary>
    public static class PerformanceSettings
    {
        /// <summary>
        /// Включить или выключить эффект заполнения блоков
        /// </summary>
        public static bool Effects = true;
        /// <summary>
        /// Можно ли рисовать падающих мобов
        /// </summary>
        public static bool FallingEnemies = true;
        /// <summary>
        /// Можно ли рисовать мобов в окнах и в общем
        /// </summary>
        public static bool WindowedEnemies = true;
        /// <summary>
        /// Можно ли рисовать разлетающиемся части тела
        /// </summary>
        public static bool DeadParts = true;
        /// <summary>
        /// Можно ли рисовать выпадающие под зарплату или из врагов предметы
        /// </summary>
        public static bool Items = true;
        public static bool ShowUI = true;
    }

    /// <summary>
    /// Общие константы для игровой камеры 
    /// </summary>
    public static class Game {
        /// <summary>
        /// Ширина игрового поля разработчика
        /// </summary>
        public const int width = 270;
        /// <summary>
        /// Высота игрового поля разработчика
        /// </summary>
        public const int height = 480;

        /// <summary>
        /// Игровое поле для расчёта камеры
        /// </summary>
        public const int UIwidth = 540;
        /// <summary>
        /// The UI size is exactly twice the design size, 540 by 960 against 270 by 480, so both
        /// have the same 9:16 shape.
        /// </summary>
        public const int UIheight = 960;

        /// <summary>
        /// The vertical bounds span 8 world units, from -4 to 4.
        /// </summary>
        public const int UnityScreenMin = -4;
        public const int UnityScreenMax = 4;

        public const float UnityScreenWidth = 3.2f;

        public const float UnityCameraScreenWidth = 5f;
    }
    public static class Interior {
        /// <summary>
        /// These arrays stay null until something assigns them.
        /// </summary>
        public static Sprite[] interiorsOpen;
        public static Sprite[] interiorsOpen_Chunk;
        public static Sprite[] interiorsClosed;
    }
    #region Methods
    /// <summary>
    /// A full wipe of lasting progress. ActivePlayer becomes 0 rather than its initial -1, and
    /// BestFloor becomes 0 rather than its initial 1. Experience is not touched, so no save or
    /// telemetry runs. Tutorial.Clear sets Time.timeScale to 1. ClearGameData runs last, so the
    /// per-run fields are reset as well.
    /// </summary>
    public static void ResetGameData() {
        GameConstants.LastGiftTime = 0;
        GameConstants.DayGiftMoney = 0;
        GameConstants.BestScore = 0;
        GameConstants.LastScore = 0;
        GameConstants.BestFloor = 0;
        GameConstants.Money = 0;
        GameConstants.Katana = 0;
        GameConstants.Helmet = 0;
        GameConstants.Energy = 0;
        GameConstants.isKatanaEnabled = false;
        GameConstants.isHelmetEnabled = false;
        GameConstants.isEnergyEnabled = false;
        GameConstants.isTruckManShowed = false;
        GameConstants.isScosserShowed = false;
        GameConstants.KatanaSlot = 0;
        GameConstants.HelmetSlot = 0;
        GameConstants.EnergySlot = 0;
        GameConstants.AlienBlood = 0;
        GameConstants.ActivePlayer = 0;
        GameConstants.isNinjaOrdered = false;
        GameConstants.isBuilderOrdered = false;
        GameConstants.AchievementSkills.Clear();
        GameConstants.Shop.Clear();
        GameConstants.Achievements.Clear();
        GameConstants.Cheats.Clear();
        GameConstants.Statistics.Clear();
        GameConstants.Tutorial.Clear();
        GameConstants.Settings.Clear();
        GameConstants.Challenges.Clear();
        GameConstants.ClearGameData();
    }
    /// <summary>
    /// Resets only per-run state, and runs on its own between runs as well as at the end of
    /// ResetGameData. isBestFloorSound becomes true, not its initial false, and RevivalAdCount goes
    /// back to 2. Floor markers return to their starting values, with MaxGeneratedFloor taking
    /// DefaultFloor's current value. Zeroing heatFloorLeft and kvvgFloorLeft makes isHeat and
    /// isKVVG false.
    /// </summary>
    public static void ClearGameData() {
        GameConstants.OneGameStatistics.Clear();
        GameStatistics.ClearGameUIID();
        Utils.BeenVibratedOnItSoon.Clear();
        EnemyRules.Clear();
        MaxGeneratedFloor = DefaultFloor;
        MaxFloor = 1;
        FirstFloor = 5;
        TruckManFloor = 30;
        ScosserFloor = 15;
        isBestFloorSound = true;
        isCrazyMoney = false;
        CrazyMoneyTime = 0f;
        isBonusesBox = false;
        isGodModeRevive = false;
        isGodModeShield = false;
        isGodModeFalling = false;
        isWhalePetunGodMode = false;
        GodModeReviveTime = 0f;
        GodModeShieldTime = 0f;
        BonusesEnemyCount = 0;
        isEnergy = false;
        EnergyTime = 0f;
        WasKilledBy = string.Empty;
        GuardModeCount = 0;
        KatanaGenerated = 0;
        HelmetGenerated = 0;
        isCrazyMoney = false;
        CrazyMoneyTime = 0f;
        isBonusesBox = false;
        isEnergy = false;
        EnergyTime = 0f;
        Speed.ENERGY_SPEED = 0f;
        isHorisontalEnemyActive = false;
        isCloudOnScreen = false;
        RevivalCount = 0;
        isRevive = false;
        RevivalAdCount = 2;
        AB1ResCount = 0;
        AB2ResCount = 0;
        AdsResCount = 0;
        GameConstants.heatFloorLeft = 0;
        GameConstants.kvvgFloorLeft = 0;
    }
    /// <summary>
    /// Derived flags: heatFloorLeft of 3 gives true, while 0 or a negative count gives false.
    /// </summary>
    public static bool isHeat => heatFloorLeft > 0;
    public static bool isKVVG => kvvgFloorLeft > 0;
    #endregion
    #region Properties
    /// <summary>
    /// Деньги
    /// </summary>
    public static int Money = 0;
    public static int BestScore = 0;
    /// <summary>
    /// Последний результат
    /// </summary>
    public static int LastScore = 0;

    #region Slots
    /// <summary>
    /// Сколько катан в наборе, память, задаётся за одну игру
    /// </summary>
    public static int Katana = 0;
    /// <summary>
    /// Сколько шлемов в наборе
    /// </summary>
    public static int Helmet = 0;
    public static int AlienBlood = 0;
    public static int Energy = 0;
    /// <summary>
    /// ClearGameData sets this to 0 every run; it also sets isRevive to false and RevivalAdCount to
    /// 2.
    /// </summary>
    public static int RevivalCount = 0;
    /// <summary>
    /// Сколько слотов катан в игре
    /// </summary>
    public static int KatanaSlot = 0;
    /// <summary>
    /// Сколько слотов шлемов в игре
    /// </summary>
    public static int HelmetSlot = 0;
    public static int EnergySlot = 0;
    /// <summary>
    /// Сколько катан нужно добавить
    /// </summary>
    public static int KatanaGenerated = 0;
    /// <summary>
    /// Сколько шлемов нужно добавить
    /// </summary>
    public static int HelmetGenerated = 0;
    public static bool isKatanaEnabled = false;
    /// <summary>
    /// Включен ли шлем
    /// </summary>
    public static bool isHelmetEnabled = false;
    public static bool isEnergyEnabled = false;
    /// <summary>
    /// Был ли уже показан truckman
    /// </summary>
    public static bool isTruckManShowed = false;
    /// <summary>
    /// для скоссера
    /// </summary>
    public static bool isScosserShowed = false;

    public static bool isCrazyMoney = false;
    /// <summary>
    /// Сколько осталось до конца
    /// </summary>
    public static float CrazyMoneyTime = 0;

    public static bool isBonusesBox = false;
    /// <summary>
    /// Бессмертие
    /// </summary>
    public static bool isGodModeRevive = false;
    /// <summary>
    /// Бессмертие - щит
    /// </summary>
    public static bool isGodModeShield = false;
    public static bool isGodModeFalling = false;
    public static int GuardModeCount = 0;
    public static float GuardFinishTime = 3;
    public static bool isWhalePetunGodMode = false;
    /// <summary>
    /// Осталось
    /// </summary>
    public static float GodModeReviveTime = 0;
    /// <summary>
    /// Осталось
    /// </summary>
    public static float GodModeShieldTime = 0;
    /// <summary>
    /// Фон [0.25, 2.0, 0.6]
    /// </summary>
    public static float OnCloseSceneBackgroundStartAlpha = 0.25f, OnCloseSceneBackgroundTimeFade = 2f, OnCloseSceneBackgroundEndAlpha = 0.6f;

    /// <summary>
    /// Счетчик
    /// </summary>
    public static int BonusesEnemyCount = 0;
    /// <summary>
    /// Состояние игры - это есть ли энергия
    /// </summary>
    public static bool isEnergy = false;
    /// <summary>
    /// Сколько осталось до конца
    /// </summary>
    public static float EnergyTime = 0;
    /// <summary>
    /// Neither reset touches this, unlike EnergyTime, which ClearGameData zeroes.
    /// </summary>
    public static float DefaultEnergyTime = 0;
    #endregion

    /// <summary>
    /// Состояние игры, горизонтальные враги
    /// </summary>
    public static bool isHorisontalEnemyActive = false;

    /// <summary>
    /// Neither reset method clears isWhale_petun, Whale_petun_Param or isGameOver.
    /// </summary>
    public static bool isWhale_petun = false;
    public static JsonClasses.EnemyParam Whale_petun_Param;
    public static bool isRevive = false;
    public static int RevivalAdCount = 2;
    /// <summary>
    /// Определяет состояние геймСцены
    /// </summary>
    public static bool isGameOver = false;
    /// <summary>
    /// Кто убил
    /// </summary>
    public static string WasKilledBy = string.Empty;
    public static bool isNinjaOrdered = false;
    public static bool isBuilderOrdered = false;
    public static bool isCloudOnScreen = false;
    /// <summary>
    /// Характеристики пульсации объекта
    /// </summary>
    /// <value>The default game item pulsation time up.</value>
    public static float

        defaultGameItemPulsationTimeUp = 0.2f,
        defaultGameItemPulsationTimeDown = 0.2f,
        defaultGameItemPulsationSizeUp = 1.3f;

    /// <summary>
    /// Only ClearGameData, in the shown code, sets these to 0. The isHeat and isKVVG properties
    /// read them.
    /// </summary>
    public static int heatFloorLeft = 0;
    public static int kvvgFloorLeft = 0;
    #endregion
}
