/*
 * Turns a shop entry into a free gift action: depending on the item ID, a click shows a rewarded
 * video, opens the store page for a rating, posts through VK, or opens the share window. Rewards
 * are thrown as blood and coins from the revenue labels through Thrower and reported to Telemetry.
 * Start registers the element with ShopController, checks once whether the gift still exists, and
 * then keeps rechecking on a timer so that spent or unavailable gifts destroy themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using ToTheTop;
using Facebook.Unity;
using Nova;
using System;
using UniRx;
using AppodealAds.Unity.Api;

public class ShopElementAction : ShopElement
{
    public Text RevenueCoins;
    public Text RevenueBlood;
    public GameObject doesNotTouchAnyElse;
    public GameObject itsPanel;

    protected bool destroyStarted = false;

    /// <summary>
    /// GiftForShare is worth 10000 coins and every other ID 5000; the same value feeds both the
    /// label text and ThrowCoins.
    /// </summary>
    private int RevenueCoinsCount
    {
        get
        {
            if (shopItem.ID == "GiftForShare")
            {
                return 10000;
            }
            return 5000;
        }
    }
    private int RevenueBloodCount
    {
        get	{return 10;}
    }

    private JsonClasses.ShopItem shopItem
    {
        get { return itsItem; }
    }

	private void Start()
	{
		ShopController.Instance.AddShopElement(this);
		// A zero delay makes DelayedAction destroy at once, so a gift that is already gone never
		// shows; the later checks from SlowUpdate use 2 seconds instead.
		DeleteNotExisted(0);
		StartCoroutine(SlowUpdate(GameConstants.SlowUpdateTime));
	}

	private void Update()
	{
	}

	protected override void SetBuyDelegate()
	{
		buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(OnActionReleased);
	}

	void OnActionReleased()
	{
		OnBuyButtonClick();
	}

	protected override void SetTexts()
	{
		RevenueCoins.text = Utils.MakeNumberBeauty(RevenueCoinsCount);
		RevenueBlood.text = Utils.MakeNumberBeauty(RevenueBloodCount);
	}

	public void OnBuyButtonClick()
	{
		// Each gift ID has its own flow; GiftForShare only opens the share window and leaves the
		// button enabled, and an unknown ID does nothing.
		if (shopItem.ID == "GiftForAds")
		{
			ShowAdvForGift();
			DisableButton();
		}
		else if (shopItem.ID == "GiftForReview")
		{
			LeftRateForGift();
			DisableButton();
            // Clearing this flag before saving means the next DeleteNotExisted pass removes the
            // entry.
            GameConstants.Shop.hasReviewGift = false;
            SaveLoadData.SaveData();
        }
		else if (shopItem.ID == "GiftForPostVK")
		{
			// Saved before the VK call; hasRepostVkGift is cleared only later, inside the reward
			// callback.
			DisableButton();
            SaveLoadData.SaveData();
            MakeRepostForGift();
		}
        else if (shopItem.ID == "GiftForShare")
        {
            ShareWindow.ShowNow();
        }
	}


	private void LeftRateForGift()
	{
		// The reward is scheduled 0.5 seconds after the store page opens, with no check on what
		// the player did there.
		Application.OpenURL("market://details?id=" + Application.identifier);
		StartCoroutine(DelayedAction(0.5f, GetRewardForARate));
	}

	private void MakeRepostForGift()
	{
        VK.Instance.InitVkAndSendMes(GetRewardForAnRepost);
	}

	/// <summary>
	/// A delay of exactly 0 runs the action synchronously in the same call instead of waiting for a
	/// later frame.
	/// </summary>
	private IEnumerator DelayedAction(float delay, Action GetReward)
	{
		if (delay == 0)
		{
			GetReward();
			yield break;
		}
		yield return new WaitForSeconds(delay);
		GetReward();
	}

	void GetRewardForARate()
	{
		// Blood is thrown before coins, and each uses its own revenue label as the start point.
		ThrowBloods(RevenueBloodCount);
		ThrowCoins(RevenueCoinsCount);
		Telemetry.UploadPurchaseData(shopItem, 0, "None", shopItem.ID, -1, TabsControl.activeTabName, 1, new List<int> { 0 }, false, null);
	}

	void GetRewardForAnAdv()
	{
		ThrowBloods(RevenueBloodCount);
		ThrowCoins(RevenueCoinsCount);
		Telemetry.UploadPurchaseData(shopItem, 0, "None", shopItem.ID, -1, TabsControl.activeTabName, 1, new List<int> { 0 }, false, null);
	}

	void GetRewardForAnRepost()
	{
		GameConstants.Shop.hasRepostVkGift = false;
		ThrowBloods(RevenueBloodCount);
		ThrowCoins(RevenueCoinsCount);
		Telemetry.UploadPurchaseData(shopItem, 0, "None", shopItem.ID, -1, TabsControl.activeTabName, 1, new List<int> { 0 }, false, null);
	}

	private void ShowAdvForGift()
	{
		if (Appodeal.canShow(Appodeal.REWARDED_VIDEO))
		{
			// Request and load are both reported right before showing; start and finish are
			// reported from the callbacks.
			Telemetry.UploadAdsDataRequested(Telemetry._appodealName, "RewardedVideo", "GiftInShop");
			Telemetry.UploadAdsDataLoaded(Telemetry._appodealName, "RewardedVideo", "GiftInShop");

			var adCallBack = new RewardedVideoCallback(
				onFinish: OnFinishWatch, 
				onClose: OnCancel, 
				onShow: () => Telemetry.UploadAdsDataStartedWatching(Telemetry._appodealName, "RewardedVideo", "GiftInShop"),
				onExpired: () => { return;});

			Appodeal.setRewardedVideoCallbacks(adCallBack);
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
	}

	/// <summary>
	/// The reward follows 0.5 seconds later, and the next gift time is stored so the daily gift
	/// waits for the next day.
	/// </summary>
	private void OnFinishWatch() 
	{
		StartCoroutine(DelayedAction(0.5f, GetRewardForAnAdv));
		DisableButton();
        SaveLoadData.SetNextDayShopGiftTime();
        Telemetry.UploadAdsDataFinishedSuccessfully(Telemetry._appodealName, "RewardedVideo", "GiftInShop");
	}

	/// <summary>
	/// Disabling activates the blocker object and makes the button non-interactable; EnableButton
	/// reverses both.
	/// </summary>
	void DisableButton()
	{
		doesNotTouchAnyElse.SetActive(true);
		buyButton.interactable = false;
	}
	void EnableButton()
	{
		doesNotTouchAnyElse.SetActive(false);
		buyButton.interactable = true;
	}

	/// <summary>
	/// Wired to onClose, so closing the video makes the button usable again.
	/// </summary>
	void OnCancel()
	{
		EnableButton();
	}

	private void DeleteNotExisted(float delay)
	{
		// destroyStarted stops a second destroy from being scheduled while a delayed one is still
		// pending.
		if (destroyStarted)
			return;

		if (shopItem.ID == "GiftForAds" && !GameConstants.Shop.hasShopGift){
			StartCoroutine(DelayedAction(delay, DestroyMe));
			destroyStarted = true;
			return;
		}
		// && binds tighter than ||, so these are three separate cases: the review gift is spent,
		// the repost gift is spent, or the repost gift is shown while the language is not Russian.
		if (shopItem.ID == "GiftForReview" && !GameConstants.Shop.hasReviewGift
			|| shopItem.ID == "GiftForPostVK" && !GameConstants.Shop.hasRepostVkGift 
			|| shopItem.ID == "GiftForPostVK" && GameConstants.Settings.Language != "Russian" )
		{
			StartCoroutine(DelayedAction(delay, DestroyMe));
			destroyStarted = true;
			return;
		}
	}
	void DestroyMe()
	{
		Destroy(gameObject);	
	}

    void ThrowCoins(int coinsCount)
    {
        // InverseTransformPoint turns the label's world position into Thrower's local space, so
        // the throw starts at the label.
        Vector3 pos = SoloveRelative(RevenueCoins.transform.position, Thrower.Instance.transform);

        Thrower.Instance.ThrowCoins(coinsCount, pos);
    }

    void ThrowBloods(int bloodCount)
    {
        Vector3 pos = SoloveRelative(RevenueBlood.transform.position, Thrower.Instance.transform);

        Thrower.Instance.ThrowBloods(bloodCount, pos);
    }

    public static Vector3 SoloveRelative(Vector3 rel, Transform toMe)
    {
        return toMe.InverseTransformPoint(rel);
    }

    private IEnumerator SlowUpdate(float pause)
    {
        // Runs for the object's whole lifetime; after each pause it reruns the existence check
        // with a 2-second destroy delay.
        while (true)
        {
            yield return new WaitForSeconds(pause);
            DeleteNotExisted(2);
        }
	}
}
