/*
 * Persists the game's global state between runs through SPlayerPrefs key-value storage, copying
 * fields of the static GameConstants class and a few other classes to and from named keys.
 * SaveData and LoadData are the bulk pair. LoadData sets the active player id first, because best
 * scores and statistics use keys prefixed with GameConstants.Player.ID. Smaller Save/Load pairs
 * handle single features: the daily gift timer, the pending level reward, the pending gift,
 * referral lists, and bought or worn items; some of these write without calling SPlayerPrefs.Save.
 * Booleans are stored as 1 or 0, and most loads treat any nonzero value as true.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ToTheTop {
/// <summary>
/// Holds no state apart from gameLoaded. Each method reads or writes GameConstants directly, so
/// callers see the results through those static fields. The only methods that also return a value
/// are GetDayGift, LoadNewLevelReward, LoadGift and LoadOrderCountData.
/// </summary>
public static class SaveLoadData {
    /// <summary>
    /// Set to true only at the very end of LoadData and never reset here, so other code can check
    /// it to know that every field LoadData covers has been read at least once.
    /// </summary>
    public static bool gameLoaded = false;

    /*
     * Score
     */

    public static void SaveData () {
        // Runs before any key below is written; what CalculateAchievements.Save stores is defined
        // in that class.
        CalculateAchievements.Save();

        SPlayerPrefs.SetString("InstallReferrer", GameConstants.InstallReferrer);

        SPlayerPrefs.SetInt("Money", GameConstants.Money);
        // Best floor and score are kept per character. With the default id Climber the keys become
        // ClimberBestFloor and ClimberBestScore, so changing GameConstants.Player.ID changes which
        // records are written.
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "BestFloor", GameConstants.BestFloor);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "BestScore", GameConstants.BestScore);

        SPlayerPrefs.SetInt("Katana", GameConstants.Katana);
        SPlayerPrefs.SetInt("Helmet", GameConstants.Helmet);
        SPlayerPrefs.SetInt("Energy", GameConstants.Energy);
        SPlayerPrefs.SetInt("AlienBlood", GameConstants.AlienBlood);

        SPlayerPrefs.SetInt("KatanaSlot", GameConstants.KatanaSlot);
        SPlayerPrefs.SetInt("HelmetSlot", GameConstants.HelmetSlot);
        SPlayerPrefs.SetInt("EnergySlot", GameConstants.EnergySlot);

        // Booleans go out as 1 or 0; LoadData reads them back with a zero-means-false test.
        SPlayerPrefs.SetInt("isKatanaEnabled", GameConstants.isKatanaEnabled ? 1 : 0);
        SPlayerPrefs.SetInt("isHelmetEnabled", GameConstants.isHelmetEnabled ? 1 : 0);
        SPlayerPrefs.SetInt("isEnergyEnabled", GameConstants.isEnergyEnabled ? 1 : 0);

        SPlayerPrefs.SetInt("isTruckManShowed", GameConstants.isTruckManShowed ? 1 : 0);
        SPlayerPrefs.SetInt("isScosserShowed", GameConstants.isScosserShowed ? 1 : 0);

        // If either float here reads back as exactly 0, LoadData replaces it with 5 or 210
        // respectively.
        SPlayerPrefs.SetFloat("DefaultEnergyTime", GameConstants.DefaultEnergyTime);
        SPlayerPrefs.SetFloat("Speed.DEFAULT_ENERGY_SPEED", GameConstants.Speed.DEFAULT_ENERGY_SPEED);

        // Shop

        SPlayerPrefs.SetInt("Shop.EnergyTime", GameConstants.Shop.EnergyTime);
        SPlayerPrefs.SetInt("Shop.ShieldTime", GameConstants.Shop.ShieldTime);
        SPlayerPrefs.SetInt("Shop.MoneyMultiplier", GameConstants.Shop.MoneyMultiplier);
        SPlayerPrefs.SetInt("Shop.MoneyMultiplier2", GameConstants.Shop.MoneyMultiplier2);
        SPlayerPrefs.SetInt("Shop.AlienBloodMultiplier", GameConstants.Shop.AlienBloodMultiplier);
        SPlayerPrefs.SetInt("Shop.RemoveAds", GameConstants.Shop.RemoveAds ? 1 : 0);
        SPlayerPrefs.SetInt("Shop.isPurchacesRestored", GameConstants.Shop.isPurchacesRestored ? 1 : 0);
        SPlayerPrefs.SetInt("Shop.hasReviewGift", GameConstants.Shop.hasReviewGift ? 1 : 0);
        SPlayerPrefs.SetInt("Shop.hasRepostVkGift", GameConstants.Shop.hasRepostVkGift ? 1 : 0);

        // Writes the active character, the order flags, money and the two purchase achievements,
        // and commits storage with its own Save call in the middle of this method. BuyNinja and
        // BuyBuilder are written again a few lines below with the same values.
        SetActivePlayer();

        // Achievements
        SPlayerPrefs.SetInt("DeadCntr", GameConstants.Achievements.DeadCntr);
        SPlayerPrefs.SetInt("ManCntr", GameConstants.Achievements.ManCntr);
        SPlayerPrefs.SetInt("TitsCntr", GameConstants.Achievements.TitsCntr);
        SPlayerPrefs.SetInt("CatCntr", GameConstants.Achievements.CatCntr);
        SPlayerPrefs.SetInt("BrickCntr", GameConstants.Achievements.BrickCntr);
        SPlayerPrefs.SetInt("BottleCntr", GameConstants.Achievements.BottleCntr);
        SPlayerPrefs.SetInt("WFPotCntr", GameConstants.Achievements.WFPotCntr);

        SPlayerPrefs.SetInt("FirstKatana", GameConstants.Achievements.FirstKatana ? 1 : 0);
        SPlayerPrefs.SetInt("FirstHelmet", GameConstants.Achievements.FirstHelmet ? 1 : 0);
        SPlayerPrefs.SetInt("FirstBlood", GameConstants.Achievements.FirstBlood ? 1 : 0);
        SPlayerPrefs.SetInt("FirstDestroy", GameConstants.Achievements.FirstDestroy ? 1 : 0);
        SPlayerPrefs.SetInt("TutorialFinished", GameConstants.Achievements.TutorialFinished ? 1 : 0);
        SPlayerPrefs.SetInt("BuyNinja", GameConstants.Achievements.BuyNinja ? 1 : 0);
        SPlayerPrefs.SetInt("BuyBuilder", GameConstants.Achievements.BuyBuilder ? 1 : 0);
        SPlayerPrefs.SetInt("SuperPlayer", GameConstants.Achievements.SuperPlayer ? 1 : 0);

        // Statistics

        SPlayerPrefs.SetInt("Statistics.AppStartCntr", GameConstants.Statistics.AppStartCntr);
        SPlayerPrefs.SetFloat(GameConstants.Player.ID + "Statistics.GameTime", GameConstants.Statistics.GameTime);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.Money", GameConstants.Statistics.Money);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GamesCntr", GameConstants.Statistics.GamesCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.TotalFloors", GameConstants.Statistics.TotalFloors);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.KatanasCntr", GameConstants.Statistics.KatanasCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.HelmetCntr", GameConstants.Statistics.HelmetCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.EnergyCntr", GameConstants.Statistics.EnergyCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.BoxCntr", GameConstants.Statistics.BoxCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GodModeCntr", GameConstants.Statistics.GodModeCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.GuardModeCntr", GameConstants.Statistics.GuardModeCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.EnemyBoxCntr", GameConstants.Statistics.EnemyBoxCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.InventoryCntr", GameConstants.Statistics.InventoryCntr);
        SPlayerPrefs.SetInt(GameConstants.Player.ID + "Statistics.CrazyMoneyCntr", GameConstants.Statistics.CrazyMoneyCntr);

        // Tutorial

        SaveTutorialProgress();

        // Settings

        SPlayerPrefs.SetInt("Settings.isDebug", GameConstants.Settings.isDebug ? 1 : 0);
        // The debug flag written just above is not read back: LoadData sets Settings.isDebug to
        // false on every load.
        SPlayerPrefs.SetInt("Settings.isMusicOn", GameConstants.Settings.isMusicOn ? 1 : 0);
        SPlayerPrefs.SetInt("Settings.isVibraionOn", GameConstants.Settings.isVibraionOn ? 1 : 0);
        SPlayerPrefs.SetInt("Settings.isPushNotificationOn", GameConstants.Settings.isPushNotificationOn ? 1 : 0);
        SPlayerPrefs.SetInt("Settings.isSfxOn", GameConstants.Settings.isSfxOn ? 1 : 0);
        SPlayerPrefs.SetInt("Settings.isTipsOn", GameConstants.Settings.isTipsOn ? 1 : 0);

        // The key name Settings.Insection differs from the field name ShowInsection; LoadData
        // reads the same key.
        SPlayerPrefs.SetInt("Settings.Insection", GameConstants.Settings.ShowInsection ? 1 : 0);
        SPlayerPrefs.SetString("Settings.Name", GameConstants.Settings.Name);

        // LoadData reads this key back only when GameConstants.Settings.Language is still empty at
        // load time.
        SPlayerPrefs.SetString("Settings.Language", GameConstants.Settings.Language);

        SPlayerPrefs.SetInt("GameConstants.lastLevel", GameConstants.lastLevel);
        SPlayerPrefs.SetInt("DayGiftMoney", GameConstants.DayGiftMoney);

        SPlayerPrefs.SetFloat("AchievementSkills.Money_Mult", GameConstants.AchievementSkills.Money_Mult);
        SPlayerPrefs.SetFloat("AchievementSkills.Score_Mult", GameConstants.AchievementSkills.Score_Mult);
        SPlayerPrefs.SetInt("AchievementSkills.Katana_Slot_Inc", GameConstants.AchievementSkills.Katana_Slot_Inc);
        SPlayerPrefs.SetInt("AchievementSkills.Helmet_Slot_Inc", GameConstants.AchievementSkills.Helmet_Slot_Inc);

        SPlayerPrefs.SetInt("GameConstants.Shop.AchPoints", GameConstants.Shop.AchPoints);

        // Ads

        SPlayerPrefs.SetInt("Ads.FloorCntr", GameConstants.Ads.FloorCntr);
        SPlayerPrefs.SetInt("Ads.DeadsCntr", GameConstants.Ads.DeadsCntr);

        // Experience itself is not written by this method; SaveMoneyBloodAndExp and SaveExperience
        // store it under GameConstants.Experience.
        SPlayerPrefs.SetInt("GameConstants.AdditionalExp", GameConstants.AdditionalExp);
        SPlayerPrefs.SetInt("GameConstants.lastExpCount", GameConstants.lastExpCount);

        SPlayerPrefs.SetInt("LeaderboardDemoAfterFirstPlay._leaderboardDemoBeenShown", LeaderboardDemoAfterFirstPlay._leaderboardDemoBeenShown ? 1 : 0);

        SPlayerPrefs.SetInt("GameConstants.BadPlayerPassTutorialBeenShowed", GameConstants.BadPlayerPassTutorialBeenShowed ? 1 : 0);

        // The experiment group is stored as its integer value. Once it is written, LoadData stops
        // drawing a random group.
        SPlayerPrefs.SetInt("GameConstants.experiment2ID", (int)GameConstants.experiment2ID);

        // Commits all writes above. The Save calls inside SetActivePlayer and SaveTutorialProgress
        // have already committed part of them.
        SPlayerPrefs.Save();
    }

    /// <summary>
    /// Writes only the two currencies and experience, for use between full saves. It does not call
    /// SPlayerPrefs.Save, so committing them is left to a later call that does.
    /// </summary>
    public static void SaveMoneyBloodAndExp () {
        SPlayerPrefs.SetInt("Money", GameConstants.Money);
        SPlayerPrefs.SetInt("AlienBlood", GameConstants.AlienBlood);
        SPlayerPrefs.SetInt("GameConstants.Experience", GameConstants.Experience);
    }

    public static void LoadExperience () {
        // Defaults to 0 experience when the key has never been written.
        GameConstants.Experience = SPlayerPrefs.GetInt("GameConstants.Experience", 0);
    }

    public static void SaveExperience () {
        SPlayerPrefs.SetInt("GameConstants.Experience", GameConstants.Experience);
    }

    /// <summary>
    /// Must run before any per-player key is read, since it sets GameConstants.Player.ID, the
    /// prefix of those keys. With nothing stored, the index is 0 and the id is Climber.
    /// </summary>
    public static void GetActivePlayer () {
        GameConstants.ActivePlayer = SPlayerPrefs.GetInt("ActivePlayer", 0);
        GameConstants.Player.ID = SPlayerPrefs.GetString("ActivePlayerID", "Climber");
    }

    /// <summary>
    /// Commits immediately, so calling it on its own leaves these values committed, not only
    /// calling it through SaveData.
    /// </summary>
    public static void SetActivePlayer () {
        SPlayerPrefs.SetInt("ActivePlayer", GameConstants.ActivePlayer);
        SPlayerPrefs.SetString("ActivePlayerID", GameConstants.Player.ID);

        SPlayerPrefs.SetInt("isNinjaOrdered", GameConstants.isNinjaOrdered ? 1 : 0);
        SPlayerPrefs.SetInt("isBuilderOrdered", GameConstants.isBuilderOrdered ? 1 : 0);

        SPlayerPrefs.SetInt("Money", GameConstants.Money);

        SPlayerPrefs.SetInt("BuyNinja", GameConstants.Achievements.BuyNinja ? 1 : 0);
        SPlayerPrefs.SetInt("BuyBuilder", GameConstants.Achievements.BuyBuilder ? 1 : 0);

        SPlayerPrefs.Save();
    }

    /*
     * Daily Rewardings
     */

    public static void IncreaseAppStartCntr () {
        // Reads the stored counter rather than the in-memory one, adds one and commits. A stored 4
        // becomes 5, and GameConstants.Statistics.AppStartCntr is left at 5.
        GameConstants.Statistics.AppStartCntr = SPlayerPrefs.GetInt("Statistics.AppStartCntr", 0);
        GameConstants.Statistics.AppStartCntr++;
        SPlayerPrefs.SetInt("Statistics.AppStartCntr", GameConstants.Statistics.AppStartCntr);
        SPlayerPrefs.Save();
    }

    public static void DecreaseLastGiftTime (int minutesCount) {
        // With no stored time, the default string parses to 1. Moving the stored moment back by
        // minutesCount makes GetDayGift see that many more elapsed minutes: with 300 minutes left,
        // a call with 60 leaves 240. No SPlayerPrefs.Save call follows.
        Int64 _lastGiftTime = Convert.ToInt64(SPlayerPrefs.GetString("LastGiftTime", "1"));
        DateTime lastGift = DateTime.FromBinary(_lastGiftTime);
        lastGift = lastGift.AddMinutes(-minutesCount);
        SPlayerPrefs.SetString("LastGiftTime", lastGift.ToBinary().ToString());
    }

    public static int GetDayGift () {
        // A stored LastGiftTime that is not a number makes Convert.ToInt64 throw. The empty catch
        // then leaves GameConstants.LastGiftTime at its previous value, while DayGiftMoney has
        // already been updated.
        try {
            GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 1000);
            GameConstants.LastGiftTime = Convert.ToInt64(SPlayerPrefs.GetString("LastGiftTime", "1"));
        } catch { }

        // A zero time starts the timer from now and reports no wait. A missing key does not reach
        // this branch, because its default of 1 is nonzero.
        if (GameConstants.LastGiftTime == 0) {
            SetNextDayGiftTime();
            return 0;
        }

        // FromBinary of the default 1 gives a moment at the start of year 1. A player with no
        // stored time therefore gets a difference of far more than a day, and the method returns
        // 0.
        DateTime lastRun = DateTime.FromBinary(GameConstants.LastGiftTime);
        DateTime now = DateTime.Now;
        TimeSpan diff = now.Subtract(lastRun);

        // The truncated day count picks the branch. Minutes left are counted from the hours and
        // minutes of the difference only, so 5 h 30 min elapsed gives 1440 - (30 + 300) = 1110.
        if ((int)diff.TotalDays < 1) {
            int minutesLeft = 1440 - (diff.Minutes + (diff.Hours * 60));
            return minutesLeft;
        }

        // A return of 0 means a full day or more has passed since the stored time.
        return 0;
    }

    /// <summary>
    /// Rebuilding the DateTime from its parts drops the fraction of a second and the Local kind, so
    /// the stored binary value holds plain ticks of local clock time.
    /// </summary>
    public static void SetNextDayShopGiftTime () {
        DateTime now = DateTime.Now;
        DateTime nextGiftRun = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute,
            now.Second);
        SPlayerPrefs.SetString("GameConstants.LastShopGiftTime", nextGiftRun.ToBinary().ToString());
        SPlayerPrefs.Save();
    }

    /// <summary>
    /// Same rounding as SetNextDayShopGiftTime, but under LastGiftTime, the key that GetDayGift and
    /// DecreaseLastGiftTime read. Right after this call, GetDayGift reports 1440 minutes left,
    /// since less than a second has elapsed.
    /// </summary>
    public static void SetNextDayGiftTime () {
        DateTime now = DateTime.Now;
        DateTime nextGiftRun = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute,
            now.Second);
        SPlayerPrefs.SetString("LastGiftTime", nextGiftRun.ToBinary().ToString());
        SPlayerPrefs.Save();
    }

    /*
     * New Level Reward
     */

    public static void SaveNewLevelReward (Reward reward) {
        // The three fields are written without a Save call; LoadNewLevelReward reads the same
        // keys.
        SPlayerPrefs.SetInt("GameConstants.haveToGive.BloodCount", reward.BloodCount);
        SPlayerPrefs.SetInt("GameConstants.haveToGive.MoneyCount", reward.MoneyCount);
        SPlayerPrefs.SetInt("GameConstants.haveToGive.BeenDoublized", reward.BeenDoublized ? 1 : 0);
    }

    public static Reward LoadNewLevelReward () {
        int BloodCount = SPlayerPrefs.GetInt("GameConstants.haveToGive.BloodCount", 0);
        int MoneyCount = SPlayerPrefs.GetInt("GameConstants.haveToGive.MoneyCount", 0);
        // Any nonzero stored value counts as true.
        bool BeenDoublized = SPlayerPrefs.GetInt("GameConstants.haveToGive.BeenDoublized", 0) == 0 ? false : true;
        // Besides being returned, the reward is stored in GameConstants.haveToGive, so LoadData's
        // call to this method fills that field.
        GameConstants.haveToGive = new Reward(BloodCount, MoneyCount, BeenDoublized);
        return GameConstants.haveToGive;
    }

    public static void ClearNewLevelReward () {
        // Overwrites the three reward keys with whatever a parameterless Reward holds.
        SaveNewLevelReward(new Reward());
    }

    public static void LoadGiftBeenSpeededUp () {
        GameConstants.GiftBeenSpeededUp = (SPlayerPrefs.GetInt("GameConstants.GiftBeenSpeededUp", 0) == 0 ? false : true);
    }

    public static void SaveGiftBeenSpeededUp () {
        SPlayerPrefs.SetInt("GameConstants.GiftBeenSpeededUp", GameConstants.GiftBeenSpeededUp ? 1 : 0);
    }

    /// <summary>
    /// LoadGift uses the five counts to decide whether a gift is pending. The four values ending in
    /// Was are saved alongside and come back with it.
    /// </summary>
    public static void SaveGift (Gift gift) {
        SPlayerPrefs.SetInt("ActualGift.coins", gift.CoinsCount);
        SPlayerPrefs.SetInt("ActualGift.bloods", gift.BloodsCount);
        SPlayerPrefs.SetInt("ActualGift.hemlets", gift.HemletsCount);
        SPlayerPrefs.SetInt("ActualGift.katanas", gift.KatanasCount);
        SPlayerPrefs.SetInt("ActualGift.energy", gift.EnergyCount);

        SPlayerPrefs.SetInt("ActualGift.baseIncomeWas", gift.BaseIncomeWas);
        SPlayerPrefs.SetFloat("ActualGift.money_MultWas", gift.Money_MultWas);
        SPlayerPrefs.SetInt("ActualGift.moneyMultiplierWas", gift.MoneyMultiplierWas);
        SPlayerPrefs.SetInt("ActualGift.moneyMultiplier2Was", gift.MoneyMultiplier2Was);

        SPlayerPrefs.Save();
    }

    public static Gift LoadGift () {
        int coinsCount = SPlayerPrefs.GetInt("ActualGift.coins", 0);
        int bloodsCount = SPlayerPrefs.GetInt("ActualGift.bloods", 0);
        int hemletsCount = SPlayerPrefs.GetInt("ActualGift.hemlets", 0);
        int katansCount = SPlayerPrefs.GetInt("ActualGift.katanas", 0);
        int energyCount = SPlayerPrefs.GetInt("ActualGift.energy", 0);

        int baseIncomeWas = SPlayerPrefs.GetInt("ActualGift.baseIncomeWas", 0);
        float money_MultWas = SPlayerPrefs.GetFloat("ActualGift.money_MultWas", 0);
        int moneyMultiplierWas = SPlayerPrefs.GetInt("ActualGift.moneyMultiplierWas", 0);
        int moneyMultiplier2Was = SPlayerPrefs.GetInt("ActualGift.moneyMultiplier2Was", 0);

        // Only the five counts are tested. A gift with all counts at zero reads back as null even
        // if its Was values are set, and so do the zeros written by ClearGift.
        if (coinsCount == 0 && bloodsCount == 0 && hemletsCount == 0 && katansCount == 0 && energyCount == 0) {
            return null;
        } else {
            Gift gift = new Gift(coinsCount, bloodsCount, hemletsCount, katansCount, energyCount, baseIncomeWas, money_MultWas, moneyMultiplierWas,
                moneyMultiplier2Was);
            return gift;
        }
    }

    /// <summary>
    /// Writes zero to every key SaveGift uses and commits, after which LoadGift returns null.
    /// </summary>
    public static void ClearGift () {
        SPlayerPrefs.SetInt("ActualGift.coins", 0);
        SPlayerPrefs.SetInt("ActualGift.bloods", 0);
        SPlayerPrefs.SetInt("ActualGift.hemlets", 0);
        SPlayerPrefs.SetInt("ActualGift.katanas", 0);
        SPlayerPrefs.SetInt("ActualGift.energy", 0);

        SPlayerPrefs.SetInt("ActualGift.baseIncomeWas", 0);
        SPlayerPrefs.SetFloat("ActualGift.money_MultWas", 0);
        SPlayerPrefs.SetInt("ActualGift.moneyMultiplierWas", 0);
        SPlayerPrefs.SetInt("ActualGift.moneyMultiplier2Was", 0);
        SPlayerPrefs.Save();
    }

    /*
     * Personal Day Rewarding
     */

    public static void UpdateDayGiftMoney () {
        // Load from preferences
        GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 1000);

        // Calculate
        CalculateAchievements.Calculate("", 1);

        // Increase the value
        GameConstants.DayGiftMoney += 1000;

        // Save it over again
        SPlayerPrefs.SetInt("DayGiftMoney", GameConstants.DayGiftMoney);
        // Each call raises the stored daily gift by 1000, for example from 1000 to 2000. The
        // starting value comes from storage, not from the in-memory field.
        SPlayerPrefs.Save();
    }

    public static void LoadGetRewardForShareChild () {
        // Any nonzero value counts as true; the parent id defaults to an empty string.
        GameConstants.getRewardForShareLikeChild = (SPlayerPrefs.GetInt("GameConstants.getRewardForShareLikeChild", 0) == 0 ? false : true);
        GameConstants.MyReffererParent = SPlayerPrefs.GetString("GameConstants.MyReffererParent", string.Empty);
    }

    public static void SaveGetRewardForShareChild () {
        SPlayerPrefs.SetInt("GameConstants.getRewardForShareLikeChild", GameConstants.getRewardForShareLikeChild ? 1 : 0);
        SPlayerPrefs.SetString("GameConstants.MyReffererParent", GameConstants.MyReffererParent);
        SPlayerPrefs.Save();
    }

    public static void LoadAttractedUsers () {
        string attractedowner = SPlayerPrefs.GetString("GameConstants.getRewardForThisAttractedUsers", string.Empty);
        // SaveAttractedUsers joins the entries with ';'. Empty entries are dropped, so an empty or
        // missing string gives an empty list, and an id containing ';' would come back as two
        // entries.
        GameConstants.getRewardForThisAttractedUsers = attractedowner.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public static void SaveAttractedUsers () {
        string attractedowner = string.Empty;

        // Puts ';' between entries but not after the last: a list of a and b becomes a;b, and an
        // empty list stores an empty string.
        for (int i = 0; i < GameConstants.getRewardForThisAttractedUsers.Count; i++) {
            attractedowner += GameConstants.getRewardForThisAttractedUsers[i];
            if (i + 1 < GameConstants.getRewardForThisAttractedUsers.Count) {
                attractedowner += ";";
            }
        }
        SPlayerPrefs.SetString("GameConstants.getRewardForThisAttractedUsers", attractedowner);
        SPlayerPrefs.Save();
    }

    public static void SaveHowToPlayBeenShowed () {
        SPlayerPrefs.SetInt("GameConstants.HowToPlayBeenShowed", GameConstants.HowToPlayBeenShowed ? 1 : 0);
    }

    public static void LoadHowToPlayBeenShowed () {
        // Unlike most flags here, only a stored 1 counts as true.
        GameConstants.HowToPlayBeenShowed = (SPlayerPrefs.GetInt("GameConstants.HowToPlayBeenShowed", 0) == 1 ? true : false);
    }

    public static void SaveBuyedWearedItems () {
        // Marks each bought item with a key made of buyed plus its Id. Keys are never cleared
        // here, so an item removed from BuyedItems keeps its key.
        foreach (var buyedItem in GameConstants.WearbaleItems.BuyedItems) {
            SPlayerPrefs.SetInt("buyed" + buyedItem.Id, 1);
        }
    }

    public static void LoadBuyedWearedItems () {
        foreach (var item in GameConstants.WearbaleItems.allExistingItems) {
            // Items already in BuyedItems are skipped, so AddToBuyed is called only for items not
            // yet present.
            if (GameConstants.WearbaleItems.BuyedItems.Exists((x) => { return x.Id == item.Id; })) {
                continue;
            }
            if (SPlayerPrefs.GetInt("buyed" + item.Id, 0) == 1) {
                GameConstants.WearbaleItems.AddToBuyed(item);
            }
        }
    }

    public static void SaveWearedItems () {
        var placesToWear = GameConstants.WearbaleItems.PlacesToWear;
        foreach (string placeToWear in placesToWear) {
            // Clearing every place first matters: a place left without an item has no key, and
            // LoadWearedItems then falls back to GetDefaultItem for it.
            SPlayerPrefs.DeleteKey("wear" + placeToWear);
        }
        foreach (string slotName in GameConstants.WearbaleItems.PuttedOnItems.Keys) {
            // The key uses the item's own SlotName rather than the dictionary key. The value is
            // the item Id that LoadWearedItems later passes to WearOn.
            SPlayerPrefs.SetString("wear" + GameConstants.WearbaleItems.PuttedOnItems[slotName].SlotName, GameConstants.WearbaleItems.PuttedOnItems[slotName].Id);
            placesToWear.Remove(GameConstants.WearbaleItems.PuttedOnItems[slotName].SlotName);
        }
    }

    public static void LoadWearedItems () {
        // Iterates over an array copy of the places. For each one it wears the stored id, or the
        // default from GetDefaultItem when nothing is stored.
        var placesToWear = GameConstants.WearbaleItems.PlacesToWear.ToArray();
        foreach (string placeToWear in placesToWear) {
            string id = SPlayerPrefs.GetString("wear" + placeToWear, GetDefaultItem(placeToWear));
            // An empty id means nothing is worn there, which is what GetDefaultItem returns for
            // any place other than head and leftarm.
            if (id != string.Empty) {
                GameConstants.WearbaleItems.WearOn(id, false);
            }
        }
    }

    /// <summary>
    /// Defaults apply only when a place has no stored key: head gets HelmetAF and leftarm gets
    /// Katana. The comparison is exact and case-sensitive.
    /// </summary>
    private static string GetDefaultItem (string place) {
        if (place.Equals("head")) {
            return "HelmetAF";
        } else if (place.Equals("leftarm")) {
            return "Katana";
        }
        return string.Empty;
    }

    /// <summary>
    /// Commits on its own, so tutorial steps can be stored between full saves; SaveData also calls
    /// it.
    /// </summary>
    public static void SaveTutorialProgress () {

        SPlayerPrefs.SetInt("Tutorial.isComplete", GameConstants.Tutorial.isComplete ? 1 : 0);

        SPlayerPrefs.SetInt("Tutorial.isStep1Complete", GameConstants.Tutorial.isStep1Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep2Complete", GameConstants.Tutorial.isStep2Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep3Complete", GameConstants.Tutorial.isStep3Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep4Complete", GameConstants.Tutorial.isStep4Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep5Complete", GameConstants.Tutorial.isStep5Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep6Complete", GameConstants.Tutorial.isStep6Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep7Complete", GameConstants.Tutorial.isStep7Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep8Complete", GameConstants.Tutorial.isStep8Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep9Complete", GameConstants.Tutorial.isStep9Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep10Complete", GameConstants.Tutorial.isStep10Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep11Complete", GameConstants.Tutorial.isStep11Complete ? 1 : 0);
        SPlayerPrefs.SetInt("Tutorial.isStep12Complete", GameConstants.Tutorial.isStep12Complete ? 1 : 0);
        SPlayerPrefs.Save();
    }

    public static int LoadOrderCountData (string ID) {
        // Counts are keyed per ID as ordedCount. plus the ID, and default to 0.
        return SPlayerPrefs.GetInt("ordedCount." + ID, 0);
    }

    public static void SaveOrderCountData (string ID, int data) {
        SPlayerPrefs.SetInt("ordedCount." + ID, data);
        SPlayerPrefs.Save();
    }

    /// <summary>
    /// LoadData uses this for the defaults of keys never stored, so it shapes only state that has
    /// not been saved yet. It depends on experiment2ID having been set earlier in LoadData.
    /// </summary>
    private static bool ExperimentHasSwordAndHelmetAtStart () {
        return GameConstants.experiment2ID == GameConstants.Experiment2.swordHelmet;
    }

    public static void LoadData () {
        LeaderboardDemoAfterFirstPlay._leaderboardDemoBeenShown = (SPlayerPrefs.GetInt("LeaderboardDemoAfterFirstPlay._leaderboardDemoBeenShown", 0) == 0 ? false : true);
        GameConstants.BadPlayerPassTutorialBeenShowed = (SPlayerPrefs.GetInt("GameConstants.BadPlayerPassTutorialBeenShowed", 0) == 0 ? false : true);

        // Random.Range with int bounds excludes the upper one, so a first run draws a group from 0
        // to 3. The draw repeats on each load until SaveData stores the result. This line must
        // stay above the Katana and Helmet reads, which use it for their defaults.
        GameConstants.experiment2ID = (GameConstants.Experiment2)SPlayerPrefs.GetInt("GameConstants.experiment2ID", UnityEngine.Random.Range(0, 4));

        // Loads Player.ID before any per-player key below is built.
        GetActivePlayer();

        GameConstants.InstallReferrer = SPlayerPrefs.GetString("InstallReferrer", string.Empty);

        GameConstants.Money = SPlayerPrefs.GetInt("Money", 0);
        GameConstants.BestFloor = SPlayerPrefs.GetInt(GameConstants.Player.ID + "BestFloor", 0);
        GameConstants.BestScore = SPlayerPrefs.GetInt(GameConstants.Player.ID + "BestScore", 0);

        // In the swordHelmet group, a player with no stored values starts with one katana and one
        // helmet, one slot for each, both enabled and both intro flags set. In other groups all of
        // these start at 0 or false.
        GameConstants.Katana = SPlayerPrefs.GetInt("Katana", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0));
        GameConstants.Helmet = SPlayerPrefs.GetInt("Helmet", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0));
        GameConstants.Energy = SPlayerPrefs.GetInt("Energy", 0);
        GameConstants.AlienBlood = SPlayerPrefs.GetInt("AlienBlood", 0);

        GameConstants.KatanaSlot = SPlayerPrefs.GetInt("KatanaSlot", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0));
        GameConstants.HelmetSlot = SPlayerPrefs.GetInt("HelmetSlot", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0));
        GameConstants.EnergySlot = SPlayerPrefs.GetInt("EnergySlot", 0);

        GameConstants.isKatanaEnabled = (SPlayerPrefs.GetInt("isKatanaEnabled", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0)) == 0 ? false : true);
        GameConstants.isHelmetEnabled = (SPlayerPrefs.GetInt("isHelmetEnabled", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0)) == 0 ? false : true);
        GameConstants.isEnergyEnabled = (SPlayerPrefs.GetInt("isEnergyEnabled", 0) == 0 ? false : true);

        GameConstants.isTruckManShowed = (SPlayerPrefs.GetInt("isTruckManShowed", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0)) == 0 ? false : true);
        GameConstants.isScosserShowed = (SPlayerPrefs.GetInt("isScosserShowed", (ExperimentHasSwordAndHelmetAtStart() ? 1 : 0)) == 0 ? false : true);

        GameConstants.DefaultEnergyTime = SPlayerPrefs.GetFloat("DefaultEnergyTime", 5.0f);
        // A stored 0 is treated like a missing value and replaced by 5, in the same way a speed of
        // 0 becomes 210 below.
        if (GameConstants.DefaultEnergyTime == 0.0f) {
            GameConstants.DefaultEnergyTime = 5.0f;
        }

        GameConstants.Speed.DEFAULT_ENERGY_SPEED = SPlayerPrefs.GetFloat("Speed.DEFAULT_ENERGY_SPEED", 210f);
        if (GameConstants.Speed.DEFAULT_ENERGY_SPEED == 0.0f) {
            GameConstants.Speed.DEFAULT_ENERGY_SPEED = 210f;
        }

        // Shop Stats

        GameConstants.Shop.EnergyTime = SPlayerPrefs.GetInt("Shop.EnergyTime", 0);
        GameConstants.Shop.ShieldTime = SPlayerPrefs.GetInt("Shop.ShieldTime", 0);
        // Multipliers default to 1, while the timer values above default to 0.
        GameConstants.Shop.MoneyMultiplier = SPlayerPrefs.GetInt("Shop.MoneyMultiplier", 1);
        GameConstants.Shop.MoneyMultiplier2 = SPlayerPrefs.GetInt("Shop.MoneyMultiplier2", 1);
        GameConstants.Shop.AlienBloodMultiplier = SPlayerPrefs.GetInt("Shop.AlienBloodMultiplier", 1);
        GameConstants.Shop.RemoveAds = (SPlayerPrefs.GetInt("Shop.RemoveAds", 0) == 0 ? false : true);

        GameConstants.Shop.isPurchacesRestored = (SPlayerPrefs.GetInt("Shop.isPurchacesRestored", 0) == 0 ? false : true);

        // These two gift flags default to true when never saved.
        GameConstants.Shop.hasReviewGift = (SPlayerPrefs.GetInt("Shop.hasReviewGift", 1) == 0 ? false : true);
        GameConstants.Shop.hasRepostVkGift = (SPlayerPrefs.GetInt("Shop.hasRepostVkGift", 1) == 0 ? false : true);

        // Neither of these two shop keys is written by SaveData.
        GameConstants.Shop.MeatGrinderCount = SPlayerPrefs.GetInt("GameConstants.Shop.MeatGrinderCount", GameConstants.Shop._MeatGrinderDefaultCount);
        GameConstants.Shop.TraderCoefficient = SPlayerPrefs.GetFloat("GameConstants.Shop.TraderСoefficient", 0.0f);

        // The order flags read here are written by SetActivePlayer.
        GameConstants.isNinjaOrdered = (SPlayerPrefs.GetInt("isNinjaOrdered", 0) == 0 ? false : true);
        GameConstants.isBuilderOrdered = (SPlayerPrefs.GetInt("isBuilderOrdered", 0) == 0 ? false : true);

        // Achievements

        GameConstants.Achievements.DeadCntr = SPlayerPrefs.GetInt("DeadCntr", 0);
        GameConstants.Achievements.ManCntr = SPlayerPrefs.GetInt("ManCntr", 0);
        GameConstants.Achievements.TitsCntr = SPlayerPrefs.GetInt("TitsCntr", 0);
        GameConstants.Achievements.CatCntr = SPlayerPrefs.GetInt("CatCntr", 0);
        GameConstants.Achievements.BrickCntr = SPlayerPrefs.GetInt("BrickCntr", 0);
        GameConstants.Achievements.BottleCntr = SPlayerPrefs.GetInt("BottleCntr", 0);
        GameConstants.Achievements.WFPotCntr = SPlayerPrefs.GetInt("WFPotCntr", 0);
        GameConstants.Achievements.FirstKatana = (SPlayerPrefs.GetInt("FirstKatana", 0) == 0 ? false : true);
        GameConstants.Achievements.FirstHelmet = (SPlayerPrefs.GetInt("FirstHelmet", 0) == 0 ? false : true);
        GameConstants.Achievements.FirstBlood = (SPlayerPrefs.GetInt("FirstBlood", 0) == 0 ? false : true);
        GameConstants.Achievements.FirstDestroy = (SPlayerPrefs.GetInt("FirstDestroy", 0) == 0 ? false : true);
        GameConstants.Achievements.TutorialFinished = (SPlayerPrefs.GetInt("TutorialFinished", 0) == 0 ? false : true);
        GameConstants.Achievements.BuyNinja = (SPlayerPrefs.GetInt("BuyNinja", 0) == 0 ? false : true);
        GameConstants.Achievements.BuyBuilder = (SPlayerPrefs.GetInt("BuyBuilder", 0) == 0 ? false : true);
        GameConstants.Achievements.SuperPlayer = (SPlayerPrefs.GetInt("SuperPlayer", 0) == 0 ? false : true);


        // Statistics

        GameConstants.Statistics.GameTime = SPlayerPrefs.GetFloat(GameConstants.Player.ID + "Statistics.GameTime", 0);
        GameConstants.Statistics.Money = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.Money", 0);
        GameConstants.Statistics.GamesCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GamesCntr", 0);
        GameConstants.Statistics.TotalFloors = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.TotalFloors", 0);
        GameConstants.Statistics.KatanasCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.KatanasCntr", 0);
        GameConstants.Statistics.HelmetCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.HelmetCntr", 0);
        GameConstants.Statistics.EnergyCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.EnergyCntr", 0);
        GameConstants.Statistics.BoxCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.BoxCntr", 0);
        GameConstants.Statistics.GodModeCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GodModeCntr", 0);
        GameConstants.Statistics.GuardModeCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.GuardModeCntr", 0);
        GameConstants.Statistics.EnemyBoxCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.EnemyBoxCntr", 0);
        GameConstants.Statistics.InventoryCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.InventoryCntr", 0);
        GameConstants.Statistics.CrazyMoneyCntr = SPlayerPrefs.GetInt(GameConstants.Player.ID + "Statistics.CrazyMoneyCntr", 0);

        // Tutorial

        GameConstants.Tutorial.isComplete = SPlayerPrefs.GetInt("Tutorial.isComplete", 0) == 0 ? false : true;

        GameConstants.Tutorial.isStep1Complete = SPlayerPrefs.GetInt("Tutorial.isStep1Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep2Complete = SPlayerPrefs.GetInt("Tutorial.isStep2Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep3Complete = SPlayerPrefs.GetInt("Tutorial.isStep3Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep4Complete = SPlayerPrefs.GetInt("Tutorial.isStep4Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep5Complete = SPlayerPrefs.GetInt("Tutorial.isStep5Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep6Complete = SPlayerPrefs.GetInt("Tutorial.isStep6Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep7Complete = SPlayerPrefs.GetInt("Tutorial.isStep7Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep8Complete = SPlayerPrefs.GetInt("Tutorial.isStep8Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep9Complete = SPlayerPrefs.GetInt("Tutorial.isStep9Complete", 0) == 0 ? false : true;
        
        GameConstants.Tutorial.isStep10Complete = SPlayerPrefs.GetInt("Tutorial.isStep10Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep11Complete = SPlayerPrefs.GetInt("Tutorial.isStep11Complete", 0) == 0 ? false : true;
        GameConstants.Tutorial.isStep12Complete = SPlayerPrefs.GetInt("Tutorial.isStep12Complete", 0) == 0 ? false : true;
        // Settings

        GameConstants.Settings.isDebug = false;
        // Settings default to on when never saved, while debug mode is always false after a load,
        // whatever was stored.
        GameConstants.Settings.isMusicOn = (SPlayerPrefs.GetInt("Settings.isMusicOn", 1) == 0 ? false : true);
        GameConstants.Settings.isVibraionOn = (SPlayerPrefs.GetInt("Settings.isVibraionOn", 1) == 0 ? false : true);
        GameConstants.Settings.isSfxOn = (SPlayerPrefs.GetInt("Settings.isSfxOn", 1) == 0 ? false : true);
        GameConstants.Settings.isTipsOn = (SPlayerPrefs.GetInt("Settings.isTipsOn", 1) == 0 ? false : true);
        GameConstants.Settings.isPushNotificationOn = (SPlayerPrefs.GetInt("Settings.isPushNotificationOn", 1) == 0 ? false : true);

        GameConstants.Settings.ShowInsection = (SPlayerPrefs.GetInt("Settings.Insection", 1) == 0 ? false : true);
        GameConstants.Settings.Name = SPlayerPrefs.GetString("Settings.Name", string.Empty);

        // A language already set in memory wins over the stored one; storage is read only when the
        // field is null or empty.
        GameConstants.Settings.Language = (string.IsNullOrEmpty(GameConstants.Settings.Language)
            ? SPlayerPrefs.GetString("Settings.Language", string.Empty)
            : GameConstants.Settings.Language);

        // The level defaults to 1 and lastExpCount to 0.
        GameConstants.lastLevel = SPlayerPrefs.GetInt("GameConstants.lastLevel", 1);
        GameConstants.lastExpCount = SPlayerPrefs.GetInt("GameConstants.lastExpCount", 0);

        GameConstants.DayGiftMoney = SPlayerPrefs.GetInt("DayGiftMoney", 1000);

        // Skill multipliers default to 1.0 and slot increments to 0; achievement points below
        // default to 1.
        GameConstants.AchievementSkills.Money_Mult = SPlayerPrefs.GetFloat("AchievementSkills.Money_Mult", 1.0f);
        GameConstants.AchievementSkills.Score_Mult = SPlayerPrefs.GetFloat("AchievementSkills.Score_Mult", 1.0f);
        GameConstants.AchievementSkills.Katana_Slot_Inc = SPlayerPrefs.GetInt("AchievementSkills.Katana_Slot_Inc", 0);
        GameConstants.AchievementSkills.Helmet_Slot_Inc = SPlayerPrefs.GetInt("AchievementSkills.Helmet_Slot_Inc", 0);

        GameConstants.Shop.AchPoints = SPlayerPrefs.GetInt("GameConstants.Shop.AchPoints", 1);

        // Ads

        GameConstants.Ads.FloorCntr = SPlayerPrefs.GetInt("Ads.FloorCntr", 0);
        GameConstants.Ads.DeadsCntr = SPlayerPrefs.GetInt("Ads.DeadsCntr", 0);

        GameConstants.AdditionalExp = SPlayerPrefs.GetInt("GameConstants.AdditionalExp", 0);

        // Experience, the pending reward, the referral data and the how-to-play flag are read
        // through their own loaders, which can also be called alone.
        LoadGiftBeenSpeededUp();

        LoadExperience();
        LoadNewLevelReward();

        LoadAttractedUsers();
        LoadGetRewardForShareChild();

        LoadHowToPlayBeenShowed();

        // Reached only after every read above has finished; an exception earlier in LoadData
        // leaves the flag unchanged.
        gameLoaded = true;
    }

}
}
