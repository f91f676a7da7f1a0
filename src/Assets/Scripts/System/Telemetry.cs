/*
 * Sends analytics events to a game server. Static helpers build JSON strings from their arguments,
 * from GameStatistics identifiers and time data, and from GameConstants.lastLevel, then pass each
 * string to SendCommand with an endpoint name. SendCommand runs the Send coroutine on the single
 * instance stored by Awake. Send encrypts the payload with SPlayerPrefs.encrypt and posts it as
 * the form field "encoded" to GameConstants.SERVER_ADDR plus the command. Requests other than the
 * app-start one wait, through the instance's startBeenSent flag, until an app-start request has
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Telemetry : MonoBehaviour {

    /// <summary>
    /// Its values match the integers that the item overload of UploadPurchaseData writes into
    /// PurchaseType.
    /// </summary>
    public enum Shop_Type
    {
        Coin = 0,
        AB = 1,
        Real_Money = 2,
        None = -1,
    }

    /// <summary>
    /// Each of these names is appended to GameConstants.SERVER_ADDR in Send, so it selects the
    /// server endpoint that receives the event.
    /// </summary>
    public const string App_Start = "start-application";
    public const string Game_Over = "game-over";
    public const string NickName = "setnickname";
    public const string Purchase = "purchase";
    public const string Tutorial = "tutorial";
    public const string Hero = "hero";
    public const string openscene = "openscene";
    public const string challenge = "challenge";
    public const string achievementslot = "achievementreward";
    public const string gameShop = "gameshop";

    /// <summary>
    /// The ad lifecycle stage names are passed as the command, so each stage posts to its own
    /// endpoint with the same payload layout.
    /// </summary>
    private static string _AdvRequest = "adsRequest";
    private static string _AdvLoaded = "adsLoad";
    private static string _AdvStart = "adsStart";
    private static string _AdvBreak = "adsBreak";
    private static string _AdvFinishedSuccessfully = "ads";
    public static string _appodealName = "Appodeal";

    /// <summary>
    /// Every static helper goes through this instance, so Awake must have run before any upload is
    /// called.
    /// </summary>
    private static Telemetry Instance;
    /// <summary>
    /// Stays false until a request sent with App_Start has completed; Send holds back every other
    /// command until then.
    /// </summary>
    private bool startBeenSent = false;

    void Awake()
    {
        // The first instance to wake keeps the slot; any later one destroys its own GameObject, so
        // only one sender exists.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator Send(string command, string data)
    {
        // A non-start command polls at random waits of 0.5 to 2 seconds until an App_Start request
        // has finished, so events reach the server after the start event.
        while(!startBeenSent && command != App_Start)
        {
            yield return new WaitForSeconds(Utils.RandomRange(0.5f, 2f));
        }
        WWWForm form = new WWWForm();
        form.AddField("encoded", SPlayerPrefs.encrypt(data));
        UnityWebRequest www = UnityWebRequest.Post(GameConstants.SERVER_ADDR + command, form);
        yield return www.Send();
        if (www.isNetworkError)
        {
            Utils.LOG_DEBUG(www.error);
        }
        www.Dispose();

        if (!startBeenSent && command == App_Start)
        {
            startBeenSent = true;
        }
    }

    public static void SendCommand(string command, string data)
    {
        // Each call starts its own coroutine. Commands released after the start event do not wait
        // for one another, so this code enforces no order among them.
        Instance.StartCoroutine(Instance.Send(command, data));
    }

    public static void UploadTutorialData(int Complete, int BreakStep, int TotalTime, int DeadCntr)
    {
        string json = "{" + string.Format("\"UUID\":\"{0}\",\"DateTime\":\"{1}\",\"TimeZone\":{2},\"Complete\":{3},\"BreakStep\":{4},\"TotalTime\":{5},\"DeadCntr\":{6},\"PlayerLevel\":\"{7}\"",
            GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), Complete, BreakStep, TotalTime, DeadCntr, GameConstants.lastLevel) + "}";
        SendCommand(Tutorial, json);
    }

    public static void UploadAdsDataRequested(string AdsSource, string AdsFormat, string AdsTrigger)
    {
        UploadAdsData(AdsSource, AdsFormat, AdsTrigger, _AdvRequest);
    }

    public static void UploadAdsDataLoaded(string AdsSource, string AdsFormat, string AdsTrigger)
    {
        UploadAdsData(AdsSource, AdsFormat, AdsTrigger, _AdvLoaded);
    }

    public static void UploadAdsDataStartedWatching(string AdsSource, string AdsFormat, string AdsTrigger)
    {
        UploadAdsData(AdsSource, AdsFormat, AdsTrigger, _AdvStart);
    }

    public static void UploadAdsDataFinishedSuccessfully(string AdsSource, string AdsFormat, string AdsTrigger)
    {
        UploadAdsData(AdsSource, AdsFormat, AdsTrigger, _AdvFinishedSuccessfully);
    }

    /// <summary>
    /// All four ad stages share this body; only Action differs, and Action chooses the endpoint.
    /// </summary>
    static void UploadAdsData(string AdsSource, string AdsFormat, string AdsTrigger, string Action)
    {
        string json = "{" + string.Format("\"AdsSource\":\"{0}\",\"AdsFormat\":\"{1}\",\"AdsTrigger\":\"{2}\", \"UUID\":\"{3}\", \"GameUUID\":\"{4}\" ,\"DateTime\":\"{5}\",\"TimeZone\":{6},\"PlayerID\":\"{7}\",\"PlayerLevel\":\"{8}\"",
            AdsSource, AdsFormat, AdsTrigger, GameStatistics.GetAppUIID(), GameStatistics.GetGameUIID(),
            GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), GameConstants.Player.ID, GameConstants.lastLevel) + "}";
        SendCommand(Action, json);
    }

    // List<int> productLevel - массив из levelup'ов для каждого продукта, даже если они все одинаковы
    public static void UploadPurchaseData(JsonClasses.ShopItem item, decimal price, string Currency, string productName, int result, string productCategory, int productCount, List<int> productLevel, bool sendSeparately = false, List<int> prices = null)
    {
        // This maps Buy_Type to the Shop_Type numbers: AB gives 1, Money gives 2 and None gives
        // -1. Any other buy type keeps 0, the Coin value.
        int type = 0;
        if (item.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.AB)
        {
            type = 1;
        }

        if (item.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.Money)
        {
            type = 2;
        }

        if (item.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.None)
        {
            type = -1;
        }

        UploadPurchaseData(type, price, Currency, productName, result, productCategory, productCount, productLevel, sendSeparately, prices);
    }

    public static void UploadPurchaseData(int type, decimal price, string Currency, string productName, int result, string productCategory, int productCount, List<int> productLevel, bool sendSeparately = false, List<int> prices = null)
    {
        // PurchasePrice uses the invariant culture, so 1.99 is written as "1.99" whatever the
        // device locale. productLevel[0] is read even when sendSeparately is true, so the list
        // needs at least one entry.
        string json = "{" + string.Format("\"PurchaseType\":{0}, \"PurchasePrice\":{1}, \"PurchaseCurrency\":\"{2}\", \"ProductName\":\"{3}\", \"PurchaseResult\":{4}, \"UUID\":\"{5}\",\"DateTime\":\"{6}\",\"TimeZone\":{7},\"PlayerLevel\":\"{8}\",\"ProductCategory\":\"{9}\",\"ProductCount\":\"{10}\",\"ProductLevel\":\"{11}\"",
            type, price.ToString(System.Globalization.CultureInfo.InvariantCulture), Currency, productName, result, GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), GameConstants.lastLevel, productCategory, productCount, productLevel[0]) + "}";
        if (sendSeparately)
        {
            // This sends one request per unit, and each request replaces the combined payload. The
            // request for unit i takes its price from prices[i] as an int and its level from
            // productLevel[i], with ProductCount fixed at 1. Both lists need productCount entries.
            // For example, productCount 3 sends three purchase events, and the decimal price
            // argument is not used.
            for(int i = 0; i < productCount; i++)
            {
                json = "{" + string.Format("\"PurchaseType\":{0}, \"PurchasePrice\":{1}, \"PurchaseCurrency\":\"{2}\", \"ProductName\":\"{3}\", \"PurchaseResult\":{4}, \"UUID\":\"{5}\",\"DateTime\":\"{6}\",\"TimeZone\":{7},\"PlayerLevel\":\"{8}\",\"ProductCategory\":\"{9}\",\"ProductCount\":\"{10}\",\"ProductLevel\":\"{11}\"",
                    type, prices[i], Currency, productName, result, GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), GameConstants.lastLevel, productCategory, 1, productLevel[i]) + "}";
                SendCommand(Purchase, json);
            }            
        }
        else
        {
            SendCommand(Purchase, json);
        }
        
    }

    public static void UpdateNickName()
    {
        // Backslashes are escaped before quotes. If quotes were escaped first, the backslashes
        // added for them would be doubled again. Traced in order, a"b\c becomes a"b\\c and then
        // a\"b\\c.
        string json = "{" + string.Format("\"UUID\":\"{0}\", \"NickName\":\"{1}\"", GameStatistics.GetAppUIID(), GameConstants.Settings.Name.Replace("\\", "\\\\").Replace("\"", "\\\"")) + "}";
        SendCommand(NickName, json);
    }

    /// <summary>
    /// The caller supplies the whole payload. Reaching App_Start is what releases every queued
    /// command.
    /// </summary>
    public static void SendAppStartStats(string data)
    {
        SendCommand(App_Start, data);
    }

    public static void SendGameStats(string data)
    {
        SendCommand(Game_Over, data);
    }

    public static void BuyHero(string ID)
    {
        // TimeZone is written without quotes, so its value appears in the JSON as a raw number,
        // while PlayerLevel is quoted as a string.
        string json = "{" + string.Format("\"UUID\":\"{0}\",\"DateTime\":\"{1}\",\"TimeZone\":{2},\"Hero\":\"{3}\", \"PlayerLevel\":\"{4}\"",
            GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), ID, GameConstants.lastLevel) + "}";
        SendCommand(Hero, json);
    }

    public static void OpenScene(string SceneName)
    {
        string json = "{" + string.Format("\"UUID\":\"{0}\",\"DateTime\":\"{1}\",\"TimeZone\":{2},\"Name\":\"{3}\",\"PlayerLevel\":\"{4}\"",
            GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), SceneName, GameConstants.lastLevel) + "}";
        SendCommand(openscene, json);
    }

    public static void ChallengeComplete(int ID, string Name, int Quantity)
    {
        // ID and Quantity are written as JSON numbers, and Name is written as a quoted string.
        string json = "{" + string.Format("\"UUID\":\"{0}\",\"DateTime\":\"{1}\",\"TimeZone\":{2},\"ID\":{3},\"Name\":\"{4}\",\"Quantity\":{5}, \"PlayerLevel\":\"{6}\"",
            GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), ID, Name, Quantity, GameConstants.lastLevel) + "}";
        SendCommand(challenge, json);
    }

    public static void AchievementSlots(string Name, int Money, int Score, int Helmet, int Katana)
    {
        // Money, Score, Helmet and Katana are written as bare numbers, each next to the reward
        // slot's Name.
        string json = "{" + string.Format("\"UUID\":\"{0}\",\"DateTime\":\"{1}\",\"TimeZone\":{2},\"Name\":\"{3}\",\"Money\":{4},\"Score\":{5},\"Helmet\":{6} ,\"Katana\":{7}, \"PlayerLevel\":\"{8}\"",
            GameStatistics.GetAppUIID(), GameStatistics.GetDateTime(), GameStatistics.GetTimeZone(), Name, Money, Score, Helmet, Katana, GameConstants.lastLevel) + "}";
        SendCommand(achievementslot, json);
    }

}
