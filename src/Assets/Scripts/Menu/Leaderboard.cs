/*
 * Shows the online leaderboard inside a canvas that is switched on and off elsewhere. A per-frame
 * poll of the parent Canvas reacts when it turns on: it syncs the dropdowns and tabs to the role,
 * location and time stored in GameConstants.Leaderboard and sends one request. SendHttpRequest
 * clears the old rows, posts the encrypted selection, and decrypts and parses the reply. FillData
 * then builds a row per top record, fills the pinned Top slots when the player is not in the list,
 * and starts ShowMeInList to scroll toward the player's row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JsonClasses;
using ToTheTop;
using UniRx;

public class Leaderboard : MonoBehaviour
{

    /// <summary>
    /// Parent of the instantiated rows; its grandparent's RectTransform is the scroll area whose
    /// bottom inset ClearData and FillData set.
    /// </summary>
    public Transform contentPanel;
    /// <summary>
    /// World-space bounds that ShowMeInList treats as the visible window; a row counts as visible
    /// when it is more than 50 units inside both.
    /// </summary>
    public Transform scrollViewTopPos;
    public Transform scrollViewBottomPos;
    public Transform contentTopPos;
    public Transform contentBottomPos;
    public Graphic onCloseSceneImage;
    /// <summary>
    /// Pinned slots that show the player's own PlayerRecords when the player is not among the top
    /// records; their shared parent is shown or hidden as a whole.
    /// </summary>
    public GameObject[] Top;
    public GameObject LoadingCircle;
    public DropDown locationDropDown;
    public DropDown timeDropDown;
    public TabsControl tabsController;

    protected Coroutine _showMeInList;
    /// <summary>
    /// Number of top records asked for in each request (TopRecCount).
    /// </summary>
    private const int MAX_ITEMS = 50;

    string defaultPlayerName = "Anonymous";

    /// <summary>
    /// Last parsed server reply; FillData reads TopRecords and PlayerRecords from it.
    /// </summary>
    LeaderBoard leaderboardData;
    protected Canvas itsCanvas;
    /// <summary>
    /// Canvas enabled state from the previous check, so only a change fires OnEnableCanvas or
    /// OnDisableCanvas.
    /// </summary>
    protected bool _lastCanvasPosition;

    /// <summary>
    /// Finds the parent Canvas once and gives up if there is none. Seeding _lastCanvasPosition with
    /// the current state means a canvas that is already enabled here triggers no load; only a later
    /// switch does.
    /// </summary>
    private void StartCheckOnEnable()
    {
                if (itsCanvas == null )
            {
                itsCanvas = transform.parent.GetComponent<Canvas>();
                if (itsCanvas == null)
                {
                    return;
                }
            }

        _lastCanvasPosition = itsCanvas.enabled;

        // AddTo(this) disposes the subscription when this object is destroyed. Turning on
        // refreshes the selections and loads data; turning off reports the main menu scene to
        // telemetry.
        Observable.EveryUpdate().Where(_ => itsCanvas.enabled != _lastCanvasPosition).
        Subscribe(x =>
        {
            _lastCanvasPosition = itsCanvas.enabled;

            if (_lastCanvasPosition)
            {
                OnEnableCanvas();
            }
            else
                OnDisableCanvas();
        }).AddTo(this);
    }

    private void OnEnableCanvas()
    {
        StartEnable();
        OnEnableCanv();
    }

    private void OnDisableCanvas()
    {
        Telemetry.OpenScene("MainMenu");
    }

    private void OnEnable()
    {
        Start();
    }
    void Start()
    {
        StartCheckOnEnable();
    }

    /// <summary>
    /// Index 0, 1 and 2 map to World/Country/City, All/Month/Week and Climber/Ninja/Builder. Any
    /// other stored value leaves that widget as it was.
    /// </summary>
    private void StartEnable()
    {




        if (GameConstants.Leaderboard.Location == GameConstants.Leaderboard.LOCATION.World)
            locationDropDown.SetChoosed(0);
        else if (GameConstants.Leaderboard.Location == GameConstants.Leaderboard.LOCATION.Country)
            locationDropDown.SetChoosed(1);
        else if (GameConstants.Leaderboard.Location == GameConstants.Leaderboard.LOCATION.City)
            locationDropDown.SetChoosed(2);


        if (GameConstants.Leaderboard.time == GameConstants.Leaderboard.TIME.All)
            timeDropDown.SetChoosed(0);
        else if (GameConstants.Leaderboard.time == GameConstants.Leaderboard.TIME.Month)
            timeDropDown.SetChoosed(1);
        else if (GameConstants.Leaderboard.time == GameConstants.Leaderboard.TIME.Week)
            timeDropDown.SetChoosed(2);


        if (GameConstants.Leaderboard.ActivePlayer == GameConstants.Leaderboard.ACTIVE_PLAYER.Climber)
            tabsController.OpenTab(0);
        else if (GameConstants.Leaderboard.ActivePlayer == GameConstants.Leaderboard.ACTIVE_PLAYER.Ninja)
            tabsController.OpenTab(1);
        else if (GameConstants.Leaderboard.ActivePlayer == GameConstants.Leaderboard.ACTIVE_PLAYER.Builder)
            tabsController.OpenTab(2);

        // The flag marking the demo as shown is set only by the popup's callback, not here.
        if (LeaderboardDemoAfterFirstPlay.NeedToShowLeaderboardDemo())
            PopupOkWindow.ShowPopup(LocalizationManager.GetLocalizedValue("Leaderboard_Demo_Popup"), () => LeaderboardDemoAfterFirstPlay._leaderboardDemoBeenShown = true); ;
        Telemetry.OpenScene("Leaderboard");
    }

    /// <summary>
    /// Shows the spinner and clears the old rows before the request. The spinner is hidden at the
    /// end on every path, including network errors and parse failures.
    /// </summary>
    IEnumerator SendHttpRequest()
    {
        LoadingCircle.SetActive(true);

        ClearData();

        // The JSON is assembled by hand. Backslashes in the name are doubled before quotes are
        // escaped, so a"b becomes a\"b and the added backslash is not doubled again. Enums go as
        // ints, and PlayerRecCount asks for 2 of the player's own records.
        string data = string.Format("\"UUID\":\"{0}\", \"Name\":\"{1}\",\"PlayerID\":{2},\"Region\":{3},\"Time\":{4},\"TopRecCount\":{5},\"PlayerRecCount\":{6}, \"PlayerLevel\":\"{7}\"",
                                    GameStatistics.GetAppUIID(),
                                    GameConstants.Settings.Name.Replace("\\", "\\\\").Replace("\"", "\\\""),
                                    (int)GameConstants.Leaderboard.ActivePlayer,
                                    (int)GameConstants.Leaderboard.Location,
                                    (int)GameConstants.Leaderboard.time,
                                    MAX_ITEMS,
                                    2,
                                    GameConstants.lastLevel);
        string uri = "{" + data + "}";
        WWWForm form = new WWWForm();
        // The whole JSON text is encrypted and sent as the single form field "encoded"; the reply
        // is decrypted the same way below.
        form.AddField("encoded", SPlayerPrefs.encrypt(uri));
        Utils.LOG_DEBUG(uri);
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(GameConstants.SERVER_ADDR + "top", form);
        yield return www.Send();
        // On a network or HTTP failure the error text is shown to the user and the list stays
        // empty.
        if (www.isNetworkError || www.isHttpError)
        {
            Utils.LOG_DEBUG(www.error);   //ERROR
            Utils.ShowPopupOkWindow(www.error);
        }
        else
        {
            try
            {
                leaderboardData = JsonUtility.FromJson<LeaderBoard>(SPlayerPrefs.decrypt(www.downloadHandler.text));

                // A reply that parses but has no TopRecords is treated as no data. Decrypt or
                // parse exceptions reach the catch below and show the same popup.
                if (leaderboardData == null || leaderboardData.TopRecords == null)
                {
                    Utils.LOG_ERROR("leaderboardData data is empty or not valid");
                    Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Leaderboard_NoData"));
                }
                else
                {
                    FillData();
                }
            }
            catch (Exception e)
            {
                Utils.LOG_ERROR(e.Message);
                Utils.ShowPopupOkWindow(LocalizationManager.GetLocalizedValue("Leaderboard_NoData"));
            }
        }
        www.Dispose();
        LoadingCircle.SetActive(false);
    }

    /// <summary>
    /// Sets a 185-unit bottom inset to leave room for the pinned Top panel, and removes every row
    /// except the two marker objects. Destroy is deferred to the end of the frame, so looping up to
    /// childCount still visits every child.
    /// </summary>
    void ClearData()
    {
        var contentPanelRectTransform = contentPanel.parent.parent.GetComponent<RectTransform>();
        contentPanelRectTransform.offsetMin = new Vector2(0, 185);
        for (int i = 0; i < contentPanel.childCount; i++)
        {
            if (contentPanel.GetChild(i).name != "contentTopPosition" && contentPanel.GetChild(i).name != "contentBottomPosition")
                Destroy(contentPanel.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Moves the content for up to 8 frames, until the chosen row is at least 50 units inside the
    /// visible window. Each step is a hundredth of the gap between 400 and the row's local y in the
    /// scroll area: a row at y = -600 gives diff 1000 and a 10-unit move. Lists of 15 or fewer
    /// records are not scrolled, and a null row ends the coroutine at once.
    /// </summary>
    IEnumerator ShowMeInList(GameObject choosed, int countInTop)
    {
        if (choosed == null)
            yield break;
        int stepsLeft = 8;
        yield return null;

        float diff = 400f - contentPanel.parent.parent.InverseTransformPoint(choosed.transform.position).y;
        bool notMoveAnymore = choosed.transform.position.y - 50 > scrollViewBottomPos.position.y
                                && choosed.transform.position.y + 50 < scrollViewTopPos.position.y;
        while (!notMoveAnymore && stepsLeft > 0 && countInTop > 15)
        {
            stepsLeft--;
            Vector3 startPos = contentPanel.position;
            diff = 400f - contentPanel.parent.parent.InverseTransformPoint(choosed.transform.position).y;
            Vector3 targetPos = contentPanel.position + Vector3.up * diff / 100;
            contentPanel.position = targetPos;
            notMoveAnymore = choosed.transform.position.y - 50 > scrollViewBottomPos.position.y && choosed.transform.position.y + 50 < scrollViewTopPos.position.y;

            yield return null;
        }
    }

    /// <summary>
    /// Returns a shop icon only on the Climber tab and only for an ID that matches a shop item.
    /// Otherwise it returns null, and LeaderBoardItem then hides that icon.
    /// </summary>
    Sprite GetImageByWearableId(string id)
    {
        if (!string.IsNullOrEmpty(id) && GameConstants.Leaderboard.ActivePlayer == GameConstants.Leaderboard.ACTIVE_PLAYER.Climber && ShopController._shopItems.shopItemsList.Any(x => x.ID == id))
        {
            return ShopElement.GetImage(ShopController._shopItems.shopItemsList.ToList().Find(x => x.ID == id).Icon);
        }

        return null;
    }

    /// <summary>
    /// Records whose Player field is 1 are highlighted. If more than one is flagged, the last one
    /// becomes the scroll target; if none is, ShowMeInList gets null and returns at once.
    /// </summary>
    void FillData()
    {
        bool anyActive = false;
        GameObject shouldScroll = null;
        for (int i = 0; i < leaderboardData.TopRecords.Length; i++)
        {
            string nickname = leaderboardData.TopRecords[i].NickName;
            if (NickName.IsEmptyOrWhiteSpace(nickname))
                nickname = defaultPlayerName;
            GameObject loaded = (GameObject)Instantiate(Resources.Load("Prefabs/UI/LeaderboardItem"), contentPanel);
            LeaderBoardItem leaderBoardItem = loaded.GetComponent<LeaderBoardItem>();
            if (leaderBoardItem != null)
            {
                leaderBoardItem.Initialize(leaderboardData.TopRecords[i].Pos,
                                            nickname,
                                            leaderboardData.TopRecords[i].Floor.ToString(),
                                            leaderboardData.TopRecords[i].Score.ToString(),
                                            leaderboardData.TopRecords[i].Player == 1,
                                            GetImageByWearableId(leaderboardData.TopRecords[i].Sword),
                                            GetImageByWearableId(leaderboardData.TopRecords[i].Helmet));
            }
            if (leaderboardData.TopRecords[i].Player == 1)
            {
                anyActive = true;
                shouldScroll = loaded;
            }
        }

        SmoothMoveEffects.Instance.StopMoveRoutine(contentPanel);
        _showMeInList = StartCoroutine(ShowMeInList(shouldScroll, leaderboardData.TopRecords.Length));
        // When the player is in the top list, the list gets the full height (bottom inset 0) and
        // the pinned panel is hidden.
        if (anyActive)
        {
            var contentPanelRectTransform = contentPanel.parent.parent.GetComponent<RectTransform>();
            contentPanelRectTransform.offsetMin = new Vector2(0, 0);
            Top[0].transform.parent.gameObject.SetActive(!anyActive);
        }
        else
        {
            // Otherwise each Top slot shows the matching PlayerRecords entry and the extra slots
            // are hidden. With no PlayerRecords, every slot is hidden.
            for (int i = 0; i < Top.Length; i++)
            {
                if (leaderboardData.PlayerRecords != null && i < leaderboardData.PlayerRecords.Length)
                {
                    LeaderBoardItem leaderBoardItem = Top[i].GetComponent<LeaderBoardItem>();
                    Top[i].SetActive(true);
                    string nickname = leaderboardData.PlayerRecords[i].NickName;
                    if (NickName.IsEmptyOrWhiteSpace(nickname))
                        nickname = defaultPlayerName;
                    if (leaderBoardItem != null)
                    {
                        leaderBoardItem.Initialize(leaderboardData.PlayerRecords[i].Pos,
            nickname,
                                                    leaderboardData.PlayerRecords[i].Floor.ToString(),
                                                    leaderboardData.PlayerRecords[i].Score.ToString(),
                                                    leaderboardData.PlayerRecords[i].Player == 1,
                                                    GetImageByWearableId(leaderboardData.PlayerRecords[i].Sword),
                                                    GetImageByWearableId(leaderboardData.PlayerRecords[i].Helmet));
                    }
                    if (leaderboardData.PlayerRecords[i].Player == 1)
                        anyActive = true;
                }
                else
                    Top[i].gameObject.SetActive(false);
            }

            bool anyTopActive = false;
            for (int i = 0; i < Top.Length; i++)
            {
                if (Top[i].activeSelf)
                    anyTopActive = true;
            }
            // The pinned panel stays visible only if a player record is flagged and at least one
            // slot is shown. In that case the 185 inset from ClearData is kept; otherwise it is
            // reset to 0.
            Top[0].transform.parent.gameObject.SetActive(anyActive && anyTopActive);

            if (!anyActive)
            {
                var contentPanelRectTransform = contentPanel.parent.parent.GetComponent<RectTransform>();
                contentPanelRectTransform.offsetMin = new Vector2(0, 0);
            }
        }
    }

    /// <summary>
    /// Replays the stored selections through the click handlers with sendRequest false, so they
    /// only set state. One request is then sent for the combined selection instead of three.
    /// </summary>
    void OnEnableCanv()
    {
        switch (GameConstants.Leaderboard.ActivePlayer)
        {
            case GameConstants.Leaderboard.ACTIVE_PLAYER.Climber:
                ClimberClick(false);
                break;
            case GameConstants.Leaderboard.ACTIVE_PLAYER.Ninja:
                NinjaClick(false);
                break;
            case GameConstants.Leaderboard.ACTIVE_PLAYER.Builder:
                BuilderClick(false);
                break;
        }
        switch (GameConstants.Leaderboard.Location)
        {
            case GameConstants.Leaderboard.LOCATION.World:
                WorldClick(false);
                break;
            case GameConstants.Leaderboard.LOCATION.Country:
                ContryClick(false);
                break;
            case GameConstants.Leaderboard.LOCATION.City:
                CityClick(false);
                break;
        }
        switch (GameConstants.Leaderboard.time)
        {
            case GameConstants.Leaderboard.TIME.All:
                AllTimeClick(false);
                break;
            case GameConstants.Leaderboard.TIME.Month:
                MonthTimeClick(false);
                break;
            case GameConstants.Leaderboard.TIME.Week:
                WeekTimeClick(false);
                break;
        }

        StartCoroutine(SendHttpRequest());
    }

    void Update()
    {

        // Escape closes the leaderboard through MainMenu only while AmIActive reports this object
        // as active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (gameObject.AmIActive())
                CloseWindow();
        }


    }

    public void CloseWindow()
    {
        MainMenu.Instance.leaderboardAppearable.Close();
    }

    /// <summary>
    /// Each handler stores its choice in the static GameConstants.Leaderboard settings, which
    /// StartEnable reads on the next opening. By default each handler also starts a new request.
    /// </summary>
    public void ClimberClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.ActivePlayer = GameConstants.Leaderboard.ACTIVE_PLAYER.Climber;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void NinjaClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.ActivePlayer = GameConstants.Leaderboard.ACTIVE_PLAYER.Ninja;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void BuilderClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.ActivePlayer = GameConstants.Leaderboard.ACTIVE_PLAYER.Builder;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void WorldClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.Location = GameConstants.Leaderboard.LOCATION.World;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void ContryClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.Location = GameConstants.Leaderboard.LOCATION.Country;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void CityClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.Location = GameConstants.Leaderboard.LOCATION.City;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void AllTimeClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.time = GameConstants.Leaderboard.TIME.All;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void MonthTimeClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.time = GameConstants.Leaderboard.TIME.Month;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
    public void WeekTimeClick(bool sendRequest = true)
    {
        GameConstants.Leaderboard.time = GameConstants.Leaderboard.TIME.Week;
        if (sendRequest)
            StartCoroutine(SendHttpRequest());
    }
}
