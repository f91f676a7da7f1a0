/*
 * Builds JSON telemetry strings: an app-start record of device, OS, hardware, locale, time and
 * referrer data, and a game-over record of lifetime and per-game counters, worn items and active
 * challenges. Both records use the same helpers for UTC time, time zone and the persistent app id,
 * which is made on first request and stored in SPlayerPrefs. The per-game id lives in a static
 * field and is reused until ClearGameUIID resets it. GetReffererId writes into
 * GameConstants.InstallReferrer, so AppStartJson includes the referrer only if that call ran
 * first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Battlehub.Utils;
using UnityEngine.UI;
using Spine.Unity;
using JsonClasses;

public static class GameStatistics
{
    /// <summary>
    /// Id for the current game, shared by every GameStatsJson call until ClearGameUIID empties it;
    /// an empty value means no id has been made yet.
    /// </summary>
    static string GameUUID = string.Empty;

    public static string AppStartJson()
    {
        // Any exception while gathering device data or serializing is swallowed, so callers get an
        // empty string rather than an exception and must check for it.
        string result = string.Empty;
        try
        {
            var appStatistics = new StatisticsJSON.StartAppStats();
            string uuid = SPlayerPrefs.GetString("AppUIID", string.Empty);
            appStatistics.DeviceName = GetDeviceName(); // Device
            appStatistics.AppVersion = GetAppVersion();
            appStatistics.AndroidVersion = GetAndroidVersion(); // Android
            appStatistics.Processor = GetProcessorProperties(); // Processor
            appStatistics.MemoySizeMB = GetSystemMemorySize(); // MemorySizeMB
            appStatistics.Resolution = GetResolution(); // Resolution
            appStatistics.GraphicsDeviceName = GetGraphicsDeviceName(); // GraphicsDeviceName
            appStatistics.GraphicsMemorySizeMB = GetGraphicsMemorySize(); // GraphicsMemorySizeMB
            appStatistics.Language = GetLanguage(); // Language
            appStatistics.UUID = GetAppUIID();
            appStatistics.PlayerLevel = GameConstants.lastLevel;
            // Three parts are joined with no separator; underscores in the experiment id become
            // hyphens, so an id that prints as "A_B" contributes "A-B".
            appStatistics.InstallReferrer = GameConstants.InstallReferrer + GameConstants.Ads.ExperimentReferrer+ GameConstants.experiment2ID.ToString().Replace("_","-");
            appStatistics.DateTime = GetDateTime();
            appStatistics.TimeZone = GetTimeZone();

            result = JsonUtility.ToJson(appStatistics);
        }
        catch
        {

        }
        return result;
    }

    public static void GenerateExperimentReferrerID()
    {
    }

    /// <summary>
    /// Creates a hyphenated GUID on the first call and returns that same value on later calls, so
    /// all reports for one game share an id until ClearGameUIID.
    /// </summary>
    public static string GetGameUIID()
    {
        if(string.IsNullOrEmpty(GameUUID))
        {
            GameUUID = Guid.NewGuid().ToString();
        }
        return GameUUID;
    }

    /// <summary>
    /// The next GetGameUIID call will create a new id.
    /// </summary>
    public static void ClearGameUIID()
    {
        GameUUID = string.Empty;
    }

    /// <summary>
    /// Field gathering runs outside the try block, so an exception there, such as one from the slot
    /// lookups, reaches the caller; only serialization and the text edits fall back to an empty
    /// string.
    /// </summary>
    public static string GameStatsJson()
    {
        var gameStats = new StatisticsJSON.GameOverStats();
        gameStats.DateTime = GetDateTime();
        gameStats.TimeZone = GetTimeZone();
        gameStats.UUID = GetAppUIID();
        gameStats.GameUUID = GetGameUIID();
        gameStats.WasKilledBy = GameConstants.WasKilledBy;
        gameStats.PlayerID = GameConstants.Player.ID;
        gameStats.PlayerLevel = GameConstants.lastLevel.ToString();

        // The 15 lifetime entries are filled by fixed index below, so adding one means raising
        // this size and using the next free index.
        int arrSize = 15;

        gameStats.totalAchievements = new StatisticsJSON.Achievements[arrSize];
        // Each slot needs an instance before its ID and Count are set, because a new array of a
        // class type starts with null elements.
        for (int i = 0; i < arrSize; ++i)
        {
            gameStats.totalAchievements[i] = new StatisticsJSON.Achievements();
        }

        gameStats.totalAchievements[0].ID = "DeadCntr";
        gameStats.totalAchievements[0].Count = GameConstants.Achievements.DeadCntr.ToString();

        gameStats.totalAchievements[1].ID = "ManCntr";
        gameStats.totalAchievements[1].Count = GameConstants.Achievements.ManCntr.ToString();

        gameStats.totalAchievements[2].ID = "TitsCntr";
        gameStats.totalAchievements[2].Count = GameConstants.Achievements.TitsCntr.ToString();

        gameStats.totalAchievements[3].ID = "CatCntr";
        gameStats.totalAchievements[3].Count = GameConstants.Achievements.CatCntr.ToString();

        gameStats.totalAchievements[4].ID = "BrickCntr";
        gameStats.totalAchievements[4].Count = GameConstants.Achievements.BrickCntr.ToString();

        gameStats.totalAchievements[5].ID = "BottleCntr";
        gameStats.totalAchievements[5].Count = GameConstants.Achievements.BottleCntr.ToString();

        gameStats.totalAchievements[6].ID = "WFPotCntr";
        gameStats.totalAchievements[6].Count = GameConstants.Achievements.WFPotCntr.ToString();

        gameStats.totalAchievements[7].ID = "FirstKatana";
        // Boolean flags are sent as a Count of "1" or "0".
        gameStats.totalAchievements[7].Count = GameConstants.Achievements.FirstKatana ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[8].ID = "FirstHelmet";
        gameStats.totalAchievements[8].Count = GameConstants.Achievements.FirstHelmet ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[9].ID = "FirstBlood";
        gameStats.totalAchievements[9].Count = GameConstants.Achievements.FirstBlood ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[10].ID = "FirstDestroy";
        gameStats.totalAchievements[10].Count = GameConstants.Achievements.FirstDestroy ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[11].ID = "TutorialFinished";
        gameStats.totalAchievements[11].Count = GameConstants.Achievements.TutorialFinished ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[12].ID = "BuyNinja";
        gameStats.totalAchievements[12].Count = GameConstants.Achievements.BuyNinja ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[13].ID = "BuyBuilder";
        gameStats.totalAchievements[13].Count = GameConstants.Achievements.BuyBuilder ? 1.ToString() : 0.ToString();

        gameStats.totalAchievements[14].ID = "SuperPlayer";
        gameStats.totalAchievements[14].Count = GameConstants.Achievements.SuperPlayer ? 1.ToString() : 0.ToString();

        // 28 per-game entries follow; indices 0 to 27 are each set exactly once.
        arrSize = 28;
        gameStats.gameAchievements = new StatisticsJSON.Achievements[arrSize];
        for (int i = 0; i < gameStats.gameAchievements.Length; ++i)
        {
            gameStats.gameAchievements[i] = new StatisticsJSON.Achievements();
        }

        gameStats.gameAchievements[0].ID = "Floor";
        // Reports MaxFloor minus one, so a MaxFloor of 12 is sent as "11".
        gameStats.gameAchievements[0].Count = (GameConstants.MaxFloor - 1).ToString();

        gameStats.gameAchievements[1].ID = "Money";
        gameStats.gameAchievements[1].Count = GameConstants.OneGameStatistics.Money.ToString();

        gameStats.gameAchievements[2].ID = "Score";
        gameStats.gameAchievements[2].Count = GameConstants.LastScore.ToString();

        gameStats.gameAchievements[3].ID = "GameTime";
        // The cast drops the fractional part, so 93.7 is sent as "93".
        gameStats.gameAchievements[3].Count = ((int)GameConstants.OneGameStatistics.GameTime).ToString();

        gameStats.gameAchievements[4].ID = "KatanasCntr";
        gameStats.gameAchievements[4].Count = GameConstants.OneGameStatistics.KatanasCntr.ToString();

        gameStats.gameAchievements[5].ID = "HelmetCntr";
        gameStats.gameAchievements[5].Count = GameConstants.OneGameStatistics.HelmetCntr.ToString();

        gameStats.gameAchievements[6].ID = "MoneyBoxCntr";
        gameStats.gameAchievements[6].Count = GameConstants.OneGameStatistics.MoneyBoxCntr.ToString();

        gameStats.gameAchievements[7].ID = "SurpriseBoxCntr";
        gameStats.gameAchievements[7].Count = GameConstants.OneGameStatistics.SurpriseBoxCntr.ToString();

        gameStats.gameAchievements[8].ID = "ManCntr";
        gameStats.gameAchievements[8].Count = GameConstants.OneGameStatistics.ManCntr.ToString();

        gameStats.gameAchievements[9].ID = "TitsCntr";
        gameStats.gameAchievements[9].Count = GameConstants.OneGameStatistics.TitsCntr.ToString();

        gameStats.gameAchievements[10].ID = "CatCntr";
        gameStats.gameAchievements[10].Count = GameConstants.OneGameStatistics.CatCntr.ToString();

        gameStats.gameAchievements[11].ID = "BrickCntr";
        gameStats.gameAchievements[11].Count = GameConstants.OneGameStatistics.BrickCntr.ToString();

        gameStats.gameAchievements[12].ID = "BottleCntr";
        gameStats.gameAchievements[12].Count = GameConstants.OneGameStatistics.BottleCntr.ToString();

        gameStats.gameAchievements[13].ID = "WFPotCntr";
        gameStats.gameAchievements[13].Count = GameConstants.OneGameStatistics.WFPotCntr.ToString();

        gameStats.gameAchievements[14].ID = "Battery";
        gameStats.gameAchievements[14].Count = Utils.GetBatteryLevel().ToString();

        gameStats.gameAchievements[15].ID = "Helmet";
        // When the helmet is off the Count is empty; otherwise it is the Id of the item in the
        // "head" slot, so that slot must be filled whenever the flag is set.
        if (!GameConstants.isHelmetEnabled)
        {
            gameStats.gameAchievements[15].Count = "";
        }
        else
        {
            gameStats.gameAchievements[15].Count = GameConstants.WearbaleItems.PuttedOnItems["head"].Id;
        }

        gameStats.gameAchievements[16].ID = "Sword";
        // Same pattern as the helmet, reading the "leftarm" slot.
        if (!GameConstants.isKatanaEnabled)
        {
            gameStats.gameAchievements[16].Count = "";
        }
        else
        {
            gameStats.gameAchievements[16].Count = GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id;
        }

        gameStats.gameAchievements[17].ID = "AB1ResCount";
        gameStats.gameAchievements[17].Count = GameConstants.AB1ResCount.ToString();

        gameStats.gameAchievements[18].ID = "AB2ResCount";
        gameStats.gameAchievements[18].Count = GameConstants.AB2ResCount.ToString();

        gameStats.gameAchievements[19].ID = "AdsResCount";
        gameStats.gameAchievements[19].Count = GameConstants.AdsResCount.ToString();

        gameStats.gameAchievements[20].ID = "ResurrectedAdBeenAvailableCount";
        gameStats.gameAchievements[20].Count = GameConstants.ResurrectedAdBeenAvailableCount.ToString();

        gameStats.gameAchievements[21].ID = "ResurrectedAdBeenNedeedCount";
        gameStats.gameAchievements[21].Count = GameConstants.ResurrectedAdBeenNedeedCount.ToString();

        // ElementAtOrDefault returns null past the end of the sequence, so missing challenges give
        // an empty name and a quantity of "0"; with two active challenges, ChallengeName3 is ""
        // and ChallengeQuantity3 is "0".
        var challenge1Name = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(0) == null ? string.Empty	  : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(0).Text;
        var challenge2Name = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(1) == null ? string.Empty	  : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(1).Text;
        var challenge3Name = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(2) == null ? string.Empty	  : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(2).Text;
        var challenge1Quantity = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(0) == null ? "0" : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(0).Quantity.ToString();
        var challenge2Quantity = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(1) == null ? "0" : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(1).Quantity.ToString();
        var challenge3Quantity = GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(2) == null ? "0" : GameConstants.Challenges.ActiveChallenges.ElementAtOrDefault(2).Quantity.ToString();
        gameStats.gameAchievements[22].ID = "ChallengeName1";
        gameStats.gameAchievements[22].Count = challenge1Name;

        gameStats.gameAchievements[23].ID = "ChallengeName2";
        gameStats.gameAchievements[23].Count = challenge2Name;

        gameStats.gameAchievements[24].ID = "ChallengeName3";
        gameStats.gameAchievements[24].Count = challenge3Name;

        gameStats.gameAchievements[25].ID = "ChallengeQuantity1";
        gameStats.gameAchievements[25].Count = challenge1Quantity;

        gameStats.gameAchievements[26].ID = "ChallengeQuantity2";
        gameStats.gameAchievements[26].Count = challenge2Quantity;

        gameStats.gameAchievements[27].ID = "ChallengeQuantity3";
        gameStats.gameAchievements[27].Count = challenge3Quantity;

        var result = string.Empty;
        try
        {
            result = JsonUtility.ToJson(gameStats);
            // These edits unescape quotes and strip the quotes around brackets, so a Count holding
            // text such as [1,2] comes out as a bare JSON array instead of a string; any other
            // value containing these character sequences is changed the same way.
            result = result.Replace("\\\"", "\"");
            result = result.Replace("\"[", "[");
            result = result.Replace("]\"", "]");
        }
        catch
        {

        }
        return result;
    }

    /// <summary>
    /// Reads the stored app id; on first use it makes a GUID with hyphens removed (32 hex
    /// characters), stores it and saves at once, so later launches reuse it.
    /// </summary>
    public static string GetAppUIID()
    {
        string result = SPlayerPrefs.GetString("AppUIID", string.Empty);
        if (string.IsNullOrEmpty(result))
        {
            result = Guid.NewGuid().ToString().Replace("-", string.Empty);
            SPlayerPrefs.SetString("AppUIID", result);
            SPlayerPrefs.Save();
        }
        return result;
    }

    public static string GetAndroidVersion()
    {
		// Keeps the text before the first '/', with trailing spaces removed: "X 10 / Y" gives "X
		// 10", and a string with no '/' is returned whole.
		string[] versionString = SystemInfo.operatingSystem.Split('/');
		return versionString[0].TrimEnd(' ');
	}
    public static string GetDeviceName()
    {
        return SystemInfo.deviceModel;
    }


    public static string GetGraphicsDeviceName()
    {
        return SystemInfo.graphicsDeviceName;
    }

    public static int GetGraphicsMemorySize()
    {
        return SystemInfo.graphicsMemorySize;
    }

    public static int GetSystemMemorySize()
    {
        return SystemInfo.systemMemorySize;
    }

    public static string GetProcessorProperties()
    {
        // Gives text such as "Name: ...; Count: 8 Frequency: 2000 mHz".
        return $"Name: {SystemInfo.processorType}; Count: {SystemInfo.processorCount} Frequency: {SystemInfo.processorFrequency} mHz";
    }

    public static string GetAppVersion()
    {
        return Application.version;
    }

    public static string GetResolution()
    {
        return $"{Screen.width}x{Screen.height}";
    }

    public static string GetLanguage()
    {
        return Application.systemLanguage.ToString();
    }

	public static string GetDateTime()
	{
		// Uses UTC, a 12-hour clock with no leading zero and an AM/PM marker; the invariant
		// culture keeps the marker the same on every device locale, so 14:05 UTC gives a time part
		// of "2:05 PM".
		return (DateTime.UtcNow.ToString("yyyy-MM-dd h:mm tt", System.Globalization.CultureInfo.InvariantCulture));
	}

	public static int GetTimeZone()
	{
		// The cast truncates toward zero, so an offset of +5:30 gives 5 and -3:30 gives -3.
		return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
	}

    /// <summary>
    /// Calls a method on the current Android activity through JNI and stores the result for
    /// AppStartJson; the using blocks release the Java references, and any failure, such as running
    /// off Android, leaves the previous value in place.
    /// </summary>
    public static void GetReffererId()
    {
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                GameConstants.InstallReferrer = jo.Call<string>("GetReffererId");
            }
        }
        catch
        {

        }
    }
}
