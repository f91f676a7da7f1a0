/*
 * Switches shop tabs by enabling one Canvas among the tab objects and lights red circles on the
 * Items and Skills tabs while open buy or spend challenges target their items. When destroyed, it
 * uploads coin purchase telemetry for swords, helmets and energy counted in static session
 * counters, which this class only reads and resets. Awake finds the owning canvas, watches it each
 * frame to open a tab whenever it becomes enabled, caches the tab canvases and starts a periodic
 * red-circle refresh. The static firstTabOverride is consumed once, either in Awake or on the next
 * canvas enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using JsonClasses;
using UniRx;
using UniRx.Triggers;

public class TabsControl : MonoBehaviour
{
	public GameObject[] tabs;
	public GameObject[] redCircles;

	protected Canvas itsCanvas;

	/// <summary>
	/// Holds the last observed enabled state, so the per-frame stream fires only on transitions.
	/// </summary>
	protected bool _lastCanvasPosition = false;

	public static TabsControl Instance;
	public static int swordsBuyedForThisSession = 0;
	public static int helmetBuyedForThisSession = 0;
	public static int energyBuyedForThisSession = 0;

	/// <summary>
	/// A value of -1 means no override. Otherwise it is consumed and reset after the tab opens.
	/// </summary>
	static public int firstTabOverride = -1;

	protected Canvas[] canvases;

	private List<JsonClasses.ShopItem> itemsList;

	/// <summary>
	/// The challenge item IDs that light the Items tab circle; skillsTabIds below does the same for
	/// Skills.
	/// </summary>
	protected List<string> itemsTabIds = new List<string>
	{
		"LearnEnergySkill",
		"Sword",
		"Helmet",
		"Energy"
	};

	protected List<string> skillsTabIds = new List<string>
	{
		"IncreaseShieldTime",
		"IncreaseEnergydTime",
		"BonusMoneyMuliplier",
		"IncreaseMedalPoints",
		"IncreaseMeatgrinderTime",
		"TraderCoefficient"
	};


	public static string activeTabName
	{
		get
		{
			
			if (Instance != null)
			{
				// Takes the first canvas that is enabled with an active object and maps its
				// position in tabs to a name. For example, only canvases[3] enabled gives
				// "Helmets", and no match or an index above 5 gives an empty string.
				switch (Instance.canvases.ToList().FindIndex(x => x.enabled && x.gameObject.activeSelf))
				{
					case 0:
						return "Items";
					case 1:
						return "Skills";
					case 2:
						return "Swords";
					case 3:
						return "Helmets";
					case 4:
						return "InApp";
					case 5:
						return "Gifts";
				}
			}
			return string.Empty;
		}
	}



	private void Awake()
	{
		// Searches self, then parent, then grandparent. If no canvas is found, StartCheckOnEnable
		// subscribes to nothing.
		if (itsCanvas == null)
		{
			itsCanvas = GetComponent<Canvas>();
			if (itsCanvas == null)
			{
				itsCanvas = transform.parent.GetComponent<Canvas>();
				if (itsCanvas == null)
				{
					itsCanvas = transform.parent.parent.GetComponent<Canvas>();
				}
			}
		}

		StartCheckOnEnable();

		ClearSessionData();

		Instance = this;
		FillCanvases();
		ShowActualRedCircles();

		StartCoroutine(SlowUpdate());

		if (firstTabOverride != -1)
		{
			OpenTab(firstTabOverride);
			firstTabOverride = -1;
		}
	}

	private void StartCheckOnEnable()
	{
		if (itsCanvas == null)
		{
			return;
		}

		_lastCanvasPosition = itsCanvas.enabled;

		// AddTo(this) disposes the subscription when this component is destroyed.
		Observable.EveryUpdate()
			.Where(_ => itsCanvas.enabled != _lastCanvasPosition)
			.Subscribe(x =>
			{
				_lastCanvasPosition = itsCanvas.enabled;
				if (_lastCanvasPosition)
				{
					OnEnableCanvas();
				}
				else
				{
					OnDisableCanvas();
				}
			})
			.AddTo(this);
	}

	private void OnEnableCanvas()
	{
		// A pending override wins; otherwise every reopening of the shop shows tab 0.
		if (firstTabOverride != -1)
        {
			OpenTab(firstTabOverride);
			firstTabOverride = -1;
		}
        else
        {
			OpenTab(0);
        }
	}

	private void OnDisableCanvas()
	{

	}

	private void Start()
	{
		if (ShopController._shopItems != null)
		{
			itemsList = ShopController._shopItems.shopItemsList.ToList();
		}
	}

    void OnDestroy()
    {
		SendOnShopClosedTelemetry();
    }

	protected void SendOnShopClosedTelemetry()
	{
		// Each positive counter uploads one record whose amount is Price times count, so a price
		// of 50 with 3 swords gives 150.
		if (swordsBuyedForThisSession > 0)
        {
			JsonClasses.ShopItem itemCharact = itemsList.Find((x) => x.ID == "Sword");
			Telemetry.UploadPurchaseData(
				0,
				itemCharact.Price * swordsBuyedForThisSession,
				"Coin",
				itemCharact.ID,
				-1,
				"Items",
				swordsBuyedForThisSession,
				new List<int> { 0 },
				false,
				null);
		}
		if (helmetBuyedForThisSession > 0)
		{
			JsonClasses.ShopItem itemCharact = itemsList.Find((x) => x.ID == "Helmet");
			Telemetry.UploadPurchaseData(
				0,
				itemCharact.Price * helmetBuyedForThisSession,
				"Coin",
				itemCharact.ID,
				-1,
				"Items",
				helmetBuyedForThisSession,
				new List<int> { 0 },
				false,
				null);
		}
		if (energyBuyedForThisSession > 0)
		{
			JsonClasses.ShopItem itemCharact = itemsList.Find((x) => x.ID == "Energy");
			Telemetry.UploadPurchaseData(
				0,
				itemCharact.Price * energyBuyedForThisSession,
				"Coin",
				itemCharact.ID,
				-1,
				"Items",
				energyBuyedForThisSession,
				new List<int> { 0 },
				false,
				null);
		}
		// Zeroing the counters after upload keeps a later shop instance from resending them.
		ClearSessionData();
	}

	protected void ClearSessionData()
	{
		swordsBuyedForThisSession = 0;
		helmetBuyedForThisSession = 0;
		energyBuyedForThisSession = 0;
	}

    private void Update()
	{

	}

	IEnumerator SlowUpdate()
	{
		while(true)
		{
			// Adds a random extra 0 to 0.4 seconds to the base interval.
			yield return new WaitForSeconds(GameConstants.SlowUpdateTime + Utils.RandomRange(0f, 0.4f));

			ShowActualRedCircles();
		}
	}

	private void ShowActualRedCircles()
	{
		var challengeItemIds = GameConstants.Challenges.ActiveChallenges.Select(chall => chall.ItemID);

		// True when an active challenge with an ID in itemsTabIds is uncompleted and has a Buy or
		// Spend action. Intersect first narrows the IDs to this tab's list.
		var itemsTabNeedsRedCircle = challengeItemIds.Intersect(itemsTabIds).Any(x => GameConstants.Challenges.ActiveChallenges.Any(y => y.ItemID == x && !y.Completed && (y.Action == JsonClasses.Challenge.ACTION.Buy || y.Action == JsonClasses.Challenge.ACTION.Spend)));

		var skillsTabNeedsRedCircle = challengeItemIds.Intersect(skillsTabIds).Any(x => GameConstants.Challenges.ActiveChallenges.Any(y => y.ItemID == x && !y.Completed && (y.Action == JsonClasses.Challenge.ACTION.Buy || y.Action == JsonClasses.Challenge.ACTION.Spend)));

		// The empty catch swallows errors such as redCircles holding fewer than two entries.
		try
		{
			redCircles[0].SetActive(itemsTabNeedsRedCircle);
			redCircles[1].SetActive(skillsTabNeedsRedCircle);
		}
		catch{}
	}

	public void OpenRealMoneyShop()
	{
		foreach (var canvas in canvases)
		{
			canvas.enabled = false;
		}

		// Index 4 is the tab that activeTabName reports as "InApp".
		canvases[4].enabled = true;
		if (!tabs[4].activeSelf)
			tabs[4].SetActive(true);
	}

	private void FillCanvases()
	{
		// canvases is parallel to tabs by index, so both arrays are addressed with the same index.
		canvases = new Canvas[tabs.Length];
		for (int i = 0; i < tabs.Length; i++)
		{
			canvases[i] = tabs[i].GetComponent<Canvas>();
		}
	}

	/// <summary>
	/// Tab objects are only activated here, never deactivated; hidden tabs just have their canvas
	/// disabled. An out-of-range index disables every canvas.
	/// </summary>
	public void OpenTab(int index)
	{
		for (int i = 0; i < canvases.Length; i++)
		{
			if (i == index)
			{
				if (!tabs[i].activeSelf)
					tabs[i].SetActive(true);
				canvases[i].enabled = true;
			}
			else
			{
				canvases[i].enabled = false;
			}
		}
	}

}
