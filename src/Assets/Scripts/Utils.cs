using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Common helpers of the game.
/// </summary>
public static class Utils
{
    public enum NeedIt
    {
        none,
        ab,
        coin
    }

    /// <summary>
    /// Score of the current run (stars), multiplied by the achievement skill.
    /// </summary>
    public static float tempScoreKeeper = 0;

    /// <summary>
    /// Instance ids of the objects that have already made the phone vibrate in this run.
    /// </summary>
    public static List<int> BeenVibratedOnItSoon = new List<int>();

    /// <summary>
    /// Speeds in the data are pixels per second of the developer's field (GameConstants.Game):
    /// 480 px high for the 8 units between UnityScreenMin and UnityScreenMax, 270 px wide for UnityScreenWidth.
    /// </summary>
    private const float verticalUnitsPerPixel = (GameConstants.Game.UnityScreenMax - GameConstants.Game.UnityScreenMin) / (float)GameConstants.Game.height;

    private const float horizontalUnitsPerPixel = GameConstants.Game.UnityScreenWidth / GameConstants.Game.width;

    /// <summary>
    /// Digits are grouped in threes with a space between groups, used by MakeNumberBeauty.
    /// </summary>
    private static readonly NumberFormatInfo beautyFormat = new NumberFormatInfo { NumberGroupSeparator = " ", NumberGroupSizes = new[] { 3 } };

    #region Random

    public static int RandomRange(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandomRange(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static bool RandomBool()
    {
        // The int Range excludes max, so this returns 0 or 1, each half the time.
        return UnityEngine.Random.Range(0, 2) == 0;
    }

    #endregion

    #region Log

    public static void LOG_DEBUG(string message)
    {
        if (GameConstants.DebugMode)
        {
            Debug.Log(message);
        }
    }

    public static void LOG_ERROR(string message)
    {
        Debug.LogError(message);
    }

    #endregion

    #region UI

    public static void ShowPopupOkWindow(string text)
    {
        PopupOkWindow.ShowPopup(text);
    }

    /// <summary>
    /// Switches on the child at path (with its two parents and its own children) and may tint it at random.
    /// </summary>
    public static void ActivateItem(GameObject parent, string path, bool setColor = true)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        Transform item = parent.transform.Find(path);
        if (item == null)
        {
            return;
        }
        if (setColor && RandomBool())
        {
            SpriteRenderer itemRenderer = item.gameObject.GetComponent<SpriteRenderer>();
            if (itemRenderer != null)
            {
                // Half the time the sprite gets a random hue, with saturation and value drawn from
                // narrow fixed ranges.
                itemRenderer.color = Color.HSVToRGB(RandomRange(0f, 1f), RandomRange(0.11764706f, 0.23529412f), RandomRange(0.3137255f, 0.627451f));
            }
        }
        item.gameObject.SetActive(true);
        // item.parent.parent must exist. If path names a direct child of a parent that has no
        // parent itself, this throws.
        item.parent.gameObject.SetActive(true);
        item.parent.parent.gameObject.SetActive(true);
        for (int i = 0; i < item.childCount; i++)
        {
            item.GetChild(i).gameObject.SetActive(true);
        }
        // The parent's sprite is reset to white whether or not the item was tinted.
        SpriteRenderer parentRenderer = parent.GetComponent<SpriteRenderer>();
        if (parentRenderer != null)
        {
            parentRenderer.color = Color.white;
        }
    }

    /// <summary>
    /// World position to a local position under a centred UI parent of the 540 x 960 canvas.
    /// </summary>
    public static Vector3 FromWorldToUI(Vector3 worldPosition)
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
        // Screen centre maps to (0, 0) and the top-right corner to half of UIwidth and UIheight.
        // On the 540 x 960 canvas that is (270, 480).
        return new Vector3((screenPoint.x / Screen.width - 0.5f) * GameConstants.Game.UIwidth,
                           (screenPoint.y / Screen.height - 0.5f) * GameConstants.Game.UIheight,
                           0f);
    }

    /// <summary>
    /// 1234567 -> "1 234 567"
    /// </summary>
    public static string MakeNumberBeauty(long number)
    {
        return number.ToString("#,0", beautyFormat);
    }

    public static void FlashNow(Transform there)
    {
        if (FlashManager.Instance != null)
        {
            FlashManager.Instance.FlashThere(there);
        }
    }

    #endregion

    #region Movement

    /// <summary>
    /// How far the building scrolls down in this frame, in world units.
    /// </summary>
    public static float GetNextStep()
    {
        // Example: 120 px/s × 8/480 = 2 units/s. At 60 fps that is about 0.033 units per frame.
        return Time.deltaTime * GetNewFallingPosition();
    }

    /// <summary>
    /// Scroll speed of the building (default speed plus the energy boost), in world units per second.
    /// </summary>
    public static float GetNewFallingPosition()
    {
        return GetNewFallingPosition(GameConstants.Speed.DEFAULT_SPEED + GameConstants.Speed.ENERGY_SPEED);
    }

    /// <summary>
    /// Vertical speed from the data (px per second) in world units per second.
    /// </summary>
    public static float GetNewFallingPosition(float speed)
    {
        return speed * verticalUnitsPerPixel;
    }

    /// <summary>
    /// Horizontal speed from the data (px per second) in world units per second.
    /// </summary>
    public static float GetHorisontalBirdPosition(float speed)
    {
        return speed * horizontalUnitsPerPixel;
    }

    /// <summary>
    /// Player's own vertical speed from the data (px per second) in world units per second.
    /// </summary>
    public static float GetNewPLayerPosition(float speed)
    {
        return speed * verticalUnitsPerPixel;
    }

    public static float RoundToNearestPixel(float unityUnits)
    {
        // Uses the real screen height. Example: 1920 px over 8 units gives 240 px per unit, so
        // 0.1001 becomes round(24.02) / 240 = 0.1.
        float pixelsPerUnit = Screen.height / (float)(GameConstants.Game.UnityScreenMax - GameConstants.Game.UnityScreenMin);
        return Mathf.Round(unityUnits * pixelsPerUnit) / pixelsPerUnit;
    }

    #endregion

    #region Game state

    public static bool IsGodMode()
    {
        // && binds tighter than ||, so each god mode counts only while its own timer or count is
        // positive.
        return GameConstants.isGodModeShield && GameConstants.GodModeShieldTime > 0
            || GameConstants.isGodModeRevive && GameConstants.GodModeReviveTime > 0
            || GameConstants.isGodModeFalling && GameConstants.GuardModeCount > 0;
    }

    /// <summary>
    /// Stars to show for count points of score: the score multiplier makes them fractional.
    /// </summary>
    public static float SoloveFractExpIndexes(int count)
    {
        return count * GameConstants.AchievementSkills.Score_Mult;
    }

    public static void AddScore(int count)
    {
        // The fractional total is kept and only LastScore is rounded, so fractions are not lost
        // between calls. Example: Score_Mult 1.5 with three adds of 1 gives 4.5, and RoundToInt
        // makes LastScore 4.
        tempScoreKeeper += count * GameConstants.AchievementSkills.Score_Mult;
        GameConstants.LastScore = Mathf.RoundToInt(tempScoreKeeper);
    }

    /// <summary>
    /// Adds coins as they are: the callers have already applied the multipliers.
    /// </summary>
    public static void AddMoney(int count)
    {
        GameConstants.Money += count;
        GameConstants.OneGameStatistics.Money += count;
        GameConstants.Statistics.Money += count;
    }

    /// <summary>
    /// Wipes the whole progress (the game-over "reset game data" button).
    /// </summary>
    public static void ClearGameData()
    {
        GameConstants.ResetGameData();
        ChallengeUtils.ClearChallenges();
        tempScoreKeeper = 0;
    }

    #endregion

    #region Shop

    /// <summary>
    /// Buys prices.Count pieces of item (each piece brings item.Count units), orderedCount pieces having been bought before.
    /// multiplier is the value of the last level bought, for upgrades.
    /// </summary>
    public static void OnBuyButtonClick(JsonClasses.ShopItem item, int orderedCount, int multiplier, List<int> prices, Func<int> getLockDifference = null)
    {
        // Example: prices {100, 150}, item.Count 5 and orderedCount 2 give price 250, pieces 2,
        // count 10 and newOrderedCount 4. An item.Count of 0 counts as 1.
        int price = prices.Sum();
        int pieces = prices.Count;
        int count = pieces * Mathf.Max(item.Count, 1);
        int newOrderedCount = orderedCount + pieces;

        // Takes the multiplier of the highest level now owned. Past the end of the level table,
        // the passed value is kept.
        if (item.shopItemLevel != null && newOrderedCount > 0 && newOrderedCount <= item.shopItemLevel.Length)
        {
            multiplier = item.shopItemLevel[newOrderedCount - 1].Multiplier;
        }

        // Items of any other buy type are not charged here.
        switch (item.Buy_Type)
        {
            case JsonClasses.ShopItem.BUY_TYPE.AB:
                GameConstants.AlienBlood -= price;
                break;
            case JsonClasses.ShopItem.BUY_TYPE.Coin:
                GameConstants.Money -= price;
                break;
        }

        // Swords, helmets and energy are tallied in TabsControl and not reported here. Every other
        // purchase is reported at once below.
        bool sentOnShopClose = false;
        switch (item.ID)
        {
            case "Sword":
                GameConstants.Katana += count;
                TabsControl.swordsBuyedForThisSession += count;
                sentOnShopClose = true;
                break;
            case "Helmet":
                GameConstants.Helmet += count;
                TabsControl.helmetBuyedForThisSession += count;
                sentOnShopClose = true;
                break;
            case "Energy":
                GameConstants.Energy += count;
                TabsControl.energyBuyedForThisSession += count;
                sentOnShopClose = true;
                break;
            case "LearnEnergySkill":
                GameConstants.isEnergyEnabled = true;
                GameConstants.EnergySlot += count;
                break;
            case "IncreaseSwordSlot":
                GameConstants.KatanaSlot += count;
                break;
            case "IncreaseHelmetSlot":
                GameConstants.HelmetSlot += count;
                break;
            case "IncreaseEnergySlot":
                GameConstants.EnergySlot += count;
                break;
            case "IncreaseShieldTime":
                GameConstants.Shop.ShieldTime = multiplier;
                break;
            case "IncreaseEnergydTime":
                GameConstants.Shop.EnergyTime = multiplier;
                break;
            case "BonusMoneyMuliplier":
                GameConstants.Shop.MoneyMultiplier2 = multiplier;
                break;
            case "IncreaseMedalPoints":
                GameConstants.Shop.AchPoints = multiplier;
                break;
            case "IncreaseMeatgrinderTime":
                GameConstants.Shop.MeatGrinderCount = multiplier;
                break;
            case "TraderCoefficient":
                GameConstants.Shop.TraderCoefficient = multiplier;
                break;
            default:
                GameConstants.WearbaleItems.Buy(item.ID);
                break;
        }

        ToTheTop.SaveLoadData.SaveOrderCountData(item.ID, newOrderedCount);

        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Buy, item.ID, count, true, false);
        ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Spend, item.ID, price, true, false);

        ToTheTop.SaveLoadData.SaveData();

        if (!sentOnShopClose)
        {
            List<int> levels = new List<int>();
            for (int i = 0; i < pieces; i++)
            {
                // Levels are 1-based: buying two pieces after two earlier ones reports [3, 4].
                levels.Add(orderedCount + i + 1);
            }
            Telemetry.UploadPurchaseData(item, price, item.Buy_Type.ToString(), item.ID, -1, TabsControl.activeTabName, pieces, levels, true, prices);
        }
    }

    #endregion

    #region Device

    public static void Vibrate(int milliseconds)
    {
        // Vibrates only while the setting is on.
        if (GameConstants.Settings.isVibraionOn)
        {
            Handheld.Vibrate();
        }
    }

    public static void AddToVibratedList(GameObject vibrated)
    {
        // Duplicates are not checked; the same object can be added twice.
        BeenVibratedOnItSoon.Add(vibrated.GetInstanceID());
    }

    public static float GetBatteryLevel()
    {
        // Unity reports 0 to 1, or -1 when the level is not available.
        return SystemInfo.batteryLevel;
    }

    public static void CreateFile(string path)
    {
        // An existing file is left untouched.
        if (!File.Exists(path))
        {
            File.WriteAllText(path, string.Empty);
        }
    }

    #endregion
}
