using System.Collections;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The death screen. It shows who killed the hero; in a run it offers a revive for a rewarded video while
/// revivals are left (GameConstants.RevivalAdCount), otherwise, or when the player gives up, the results
/// panel (GameOver) follows. In the tutorial the scene's own buttons continue or quit the tutorial.
/// </summary>
public class DeadUI : MonoBehaviour
{
    public static DeadUI Instance;

    /// <summary>
    /// The death screen; enabled while it is shown.
    /// </summary>
    public Canvas canvas;
    public Text killedByText;
    public GameObject reviveButton;

    /// <summary>
    /// The results panel (GameOver), inactive until the death screen hands on to it.
    /// </summary>
    public GameObject resultPanel;

    /// <summary>
    /// How long the death screen stays when no revive is offered, in seconds.
    /// </summary>
    public float showTime = 1f;

    private Coroutine showResultsLater;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The death is counted for achievements even in the tutorial.
    /// </summary>
    public void ShowDeadUI(string killedBy)
    {
        GameConstants.Achievements.DeadCntr++;
        CalculateAchievements.Calculate("Deads");
        canvas.enabled = true;
        killedByText.text = killedBy;

        // In the tutorial the scene's own buttons take over: no revive and no results timer.
        if (!GameConstants.Tutorial.isComplete)
        {
            return;
        }

        bool canRevive = false;
        // A "Self" kill never offers a revive. "Requested" counts every chance of an ad;
        // "available" counts only when one is loaded.
        if (killedBy != "Self" && GameConstants.RevivalAdCount > 0)
        {
            GameConstants.ResurrectedAdBeenNedeedCount++;
            Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "RewardedVideo", "Resurrection");
            if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
            {
                GameConstants.ResurrectedAdBeenAvailableCount++;
                Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "RewardedVideo", "Resurrection");
                canRevive = true;
            }
        }
        reviveButton.SetActive(canRevive);

        // Without a revive, the results panel opens after showTime seconds.
        if (!canRevive)
        {
            showResultsLater = StartCoroutine(ShowResultsLater());
        }
    }

    IEnumerator ShowResultsLater()
    {
        yield return new WaitForSeconds(showTime);
        ShowResults();
    }

    /// <summary>
    /// The revive button: a rewarded video, after which the run goes on.
    /// </summary>
    public void Revive()
    {
        // Only OnReviveVideoFinished revives. The other callbacks do nothing or only send
        // telemetry.
        var callbacks = new RewardedVideoCallback(OnReviveVideoFinished,
            () => { },
            () => { Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "RewardedVideo", "Resurrection"); },
            () => { });
        Appodeal.setRewardedVideoCallbacks(callbacks);
        Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    void OnReviveVideoFinished()
    {
        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "RewardedVideo", "Resurrection");

        GameConstants.AdsResCount++;
        GameConstants.RevivalCount++;
        // Each revive uses one of the remaining ad revivals, which limits how often the button is
        // offered.
        GameConstants.RevivalAdCount--;
        GameConstants.isRevive = true;
        GameConstants.isGodModeRevive = true;
        // The revived hero is protected for GuardFinishTime.
        GameConstants.GodModeReviveTime = GameConstants.GuardFinishTime;
        GameConstants.WasKilledBy = string.Empty;
        GameConstants.isGameOver = false;

        // Only the death screen is hidden; the results panel stays off and the run goes on.
        canvas.enabled = false;

        if (GameUI.Instance != null)
        {
            GameUI.Instance.UpdateData();
        }
    }

    /// <summary>
    /// The "no, thanks" button, also the end of the death screen when no revive is offered: the results panel.
    /// </summary>
    public void ShowResults()
    {
        // Stopping the timer keeps a button press and the timer from both opening the results.
        if (showResultsLater != null)
        {
            StopCoroutine(showResultsLater);
            showResultsLater = null;
        }
        canvas.enabled = false;
        resultPanel.SetActive(true);
    }
}
