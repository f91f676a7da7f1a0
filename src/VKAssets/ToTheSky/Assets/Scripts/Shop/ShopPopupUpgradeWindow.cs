/*
 * Runs a shop popup in which a slider picks how many upgrade steps to buy. Init activates the
 * window, hands the items and the minimum to the slider, rewires the cancel and buy buttons, and
 * sets the image, the text and the currency icon before the opening animation plays. A buy click
 * passes the slider value minus the slider's new minimum to the caller's callback, then refreshes
 * the slider items. Every frame, Update gates the buy button and closes the window on Escape.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ToTheTop;

public class ShopPopupUpgradeWindow : MonoBehaviour
{
	public OpenableWindow itsOpenable;
	public HandleSlider itsSlider;

	public Button cancelButton;
	public Button buyButton;

	public Image popupImage;
	public Image buyIconImage;
	public Text popupText;

	public Sprite moneyIcon;
	public Sprite bloodIcon;

	public List<SliderItemDescription> _sliderItems = new List<SliderItemDescription>();

	public static ShopPopupUpgradeWindow Instance;

	/// <summary>
	/// Set true in Init and cleared only in OnClose, which runs after the closing animation, so it
	/// stays true while the window animates shut.
	/// </summary>
	public static bool UpgradeWindowOpened = false;

	/// <summary>
	/// Counts consecutive frames in which the slider asks for the buy button to be enabled; it is
	/// reset only when the slider asks for it to be disabled.
	/// </summary>
	protected int instantly = 0;
	public void Init(
		List<SliderItemDescription> items,
		ShopElement.GetValue minValue, 
		System.Action<int> onBuyCount, 
		string popupImagePath, 
		string popupTextKey, 
		JsonClasses.ShopItem itemToBuy)
	{
		UpgradeWindowOpened = true;
		itsOpenable.window.SetActive(true);
		itsSlider.Init(items, minValue, itemToBuy);

		// Clearing the listeners first keeps repeated Init calls from stacking handlers, which
		// would fire the callback several times per click.
		cancelButton.onClick.RemoveAllListeners();
		cancelButton.onClick.AddListener(CloseWindow);

		popupImage.sprite = ShopElement.GetImage(popupImagePath);
		popupImage.SetNativeSize();

		// A null key leaves the text from the previous Init in place.
		if (popupTextKey != null)
		{
			popupText.text = LocalizationManager.GetLocalizedValue(popupTextKey);
		}

		buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(
			() => 
			{ 
				// The count is read before UpdateHandleSliderItems, which may change the slider
				// state it depends on.
				onBuyCount(DefineCountToBuy());
				itsSlider.UpdateHandleSliderItems();
				return;
			});

		SetActualMoneyIcon(itemToBuy.Buy_Type);

		OpenWindow();
	}



	private void SetActualMoneyIcon(JsonClasses.ShopItem.BUY_TYPE buyType)
	{
		// Buy types other than Coins and AB keep whatever sprite was set before.
		if (buyType == JsonClasses.ShopItem.BUY_TYPE.Coins)
		{
			buyIconImage.sprite = moneyIcon;
		}
		else if (buyType == JsonClasses.ShopItem.BUY_TYPE.AB)
		{
			buyIconImage.sprite = bloodIcon;
		}
		buyIconImage.SetNativeSize();
	}

	private int DefineCountToBuy()
	{
		// For example, a value of 7.0 and a newMinValue of 4 buy 3. A fractional value is
		// truncated by the cast.
		return ((int)itsSlider.value - itsSlider.newMinValue());
	}

	public void CloseWindow()
	{
		itsOpenable.CloseMe(OnClose);
	}

	private void OnClose()
	{
		itsOpenable.window.SetActive(false);
		UpgradeWindowOpened = false;
	}

	private void OpenWindow()
	{
		itsOpenable.OpenMe(OnOpen);
	}

	private void OnOpen()
	{
	}



	/// <summary>
	/// Enabling is delayed and disabling is immediate. With instantly at 0, frames 1 to 4 raise it
	/// to 4, and the fifth consecutive frame sets interactable. Init does not reset the counter, so
	/// later enables can apply at once.
	/// </summary>
	private void UpdateButtonsActive()
	{
		if (itsSlider.BuyButtonHaveToBeActive)
		{
			if (instantly < 4)
			{
				instantly ++;
			}
			else
			{
				buyButton.interactable = itsSlider.BuyButtonHaveToBeActive;
			}

		}
		else
		{
			buyButton.interactable = itsSlider.BuyButtonHaveToBeActive;
			instantly = 0;
		}
	}


	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
	}

	private void Update()
	{
		UpdateButtonsActive();
		CloseWindowIfNeed();
	}

	private void CloseWindowIfNeed()
	{
		// Requires this object to report itself active, so Escape does not close a hidden popup.
		if (Input.GetKeyDown(KeyCode.Escape) && gameObject.AmIActive())
		{
			CloseWindow();
		}
	}
}


/// <summary>
/// Describes one slider step. Several constructor parameters feed differently named fields:
/// islocked sets isItFullPrice, showTimerUpgrading sets countMeReal, and overrideIfLocked sets
/// buyed.
/// </summary>
public class SliderItemDescription
{
	public string itemTextKey = string.Empty;
	public int pricePerItem = default(int);
	public int haveToBeDividedBy = 1;
	public int oneItemContaint = 1;
	public int requiredCount = default(int);
	public int overrideIndex = -1;
	public int overrideCount = -1;
	public int justCount = -1;

	public bool allowed = true;
	public bool isItFullPrice = true;
	public bool countMeReal = false;
	public bool buyed = false;

	public Sprite activeSprite = null;
	public Sprite inactiveSprite = null;
	public Sprite buyedSprite = null;

	public Sprite lockActive = null;
	public Sprite lockInactive = null;

	public SliderItemDescription(
		string key = null, 
		bool isOpened = true, 
		int haveToDividedBy = -1, 
		int pricePerItem = -1,
		int requiredCount = -1,
		Sprite availableItem = null,
		Sprite inavailableItem = null,
		Sprite buyedSprite = null,
		int overrideIndex = -1,
		int justCount = -1,
		bool islocked = true,
		int overrideCount = -1,
		int oneItemContaint = 1,
		bool showTimerUpgrading = false,
		Sprite nextActiveLock = null,
		Sprite nextUnactiveLock = null,
		bool overrideIfLocked = false)
	{
		// The constructor defaults override the field initializers, so a parameterless instance
		// ends with a null key and -1 for the divisor, the price and the required count.
		itemTextKey = key;
		allowed = isOpened;
		haveToBeDividedBy = haveToDividedBy;
		this.pricePerItem = pricePerItem;
		this.requiredCount = requiredCount;
		activeSprite = availableItem;
		inactiveSprite = inavailableItem;
		this.overrideIndex = overrideIndex;
		this.overrideCount = overrideCount;
		this.justCount = justCount;
		isItFullPrice = islocked;
		this.oneItemContaint = oneItemContaint;
		countMeReal = showTimerUpgrading;
		lockActive = nextActiveLock;
		lockInactive = nextUnactiveLock;
		buyed = overrideIfLocked;
		this.buyedSprite = buyedSprite;
	}
}
