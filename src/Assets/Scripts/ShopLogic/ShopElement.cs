/*
 * Drives one shop entry: Initialize takes a ShopItem and its slot tiers, derives the item kind
 * from the inspector id, then fills the slider, icon, price and challenge marker. A buy-button
 * press goes through OnBuyButton, which either reports missing currency, asks for confirmation,
 * buys one unit via ReleaseBuy, or opens the upgrade popup, whose callback PopupUpgradeBuyRelease
 * buys a chosen count. Prices and slider state come from the saved order count, re-read on every
 * access, and from the slotsForLevel tiers, which map player level ranges to slot counts. The
 * element registers with ShopController on Start, asks it for a refresh on enable, and redraws its
 * slider every physics step while the shop panel is open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JsonClasses;
using ToTheTop;
using UnityEngine;
using UnityEngine.UI;

public class ShopElement : MonoBehaviour
{
	/// <summary>
	/// Getter handed to the upgrade popup so it reads the start value when it needs it rather than
	/// a copy taken at open time.
	/// </summary>
	public delegate int GetValue();

	public enum ItemType
	{
		unknown,
		katana,
		helmet,
		energy,
		giftForRepostVk,
		giftForAdv,
		giftForRate,
		trader,
		meatGrinder
	}

	public Image itemImage;

	public Image lockImage;

	public HandleSlider progressSlider;

	public Text sliderText;

	public Text price;

	public Button buyButton;

	public GameObject redCircle;

	public ShopItem itsItem;

	/// <summary>
	/// Tiers ordered by count; each gives a slot count plus the min_level..max_level range in which
	/// that count applies. Most slot helpers below index the last element, so an empty array makes
	/// them throw.
	/// </summary>
	public SlotsByLevel[] slotsForLevel;

	/// <summary>
	/// Set in the inspector; GetCurrentType maps it to _itsItemType, and both the base id and its
	/// "Increase...Slot" id give the same kind.
	/// </summary>
	public string id;

	protected ItemType _itsItemType;

	/// <summary>
	/// Loaded once from the shop atlas on the first GetImage call and shared by every element.
	/// </summary>
	private static List<Sprite> allSprites;

	protected string bigLockPath = "Textures/UI/Shop/ItemsTab/Popup/shopItemsPopupLockBig";

	protected string smallLockPath = "Textures/UI/Shop/ItemsTab/Popup/shopItemsPopupLockSmall";

	protected string justKnot = "Textures/UI/Shop/ItemsTab/Popup/norm_knot";

	protected string justGreyKnot = "Textures/UI/Shop/ItemsTab/Popup/grey_knot";

	protected string justRedKnot = "Textures/UI/Shop/ItemsTab/Popup/red_knot";

	/// <summary>
	/// Reads saved data on each access, so it already reflects purchases made after Initialize.
	/// </summary>
	protected int _ordedCount => SaveLoadData.LoadOrderCountData(itsItem.ID);

	protected bool ItsKatana => _itsItemType == ItemType.katana;

	protected bool ItsHelmet => _itsItemType == ItemType.helmet;

	protected bool ItsEnergy => _itsItemType == ItemType.energy;

	protected bool ItsMeatGrinderTime => _itsItemType == ItemType.meatGrinder;

	protected bool ItsTrader => _itsItemType == ItemType.trader;

	/// <summary>
	/// Base slot count plus the achievement bonus; used as the slider maximum and as the size of
	/// the owned part of the upgrade list.
	/// </summary>
	protected int KatanaSlots => GameConstants.KatanaSlot + GameConstants.AchievementSkills.Katana_Slot_Inc;

	protected int HelmetSlots => GameConstants.HelmetSlot + GameConstants.AchievementSkills.Helmet_Slot_Inc;

	protected int EnergySlots => GameConstants.EnergySlot;

	private static string pathToShopAtlas = "Textures/UI/Shop/shopAtlas";

	private static string inShop = "Textures/UI/Shop/";

	/// <summary>
	/// Static so the Find lambda in GetImage can read it; it holds the name from the latest
	/// GetImage call.
	/// </summary>
	private static string shortName = string.Empty;

	/// <summary>
	/// Matches the trailing run of word characters, i.e. the file name after the last slash when
	/// the name has no dot.
	/// </summary>
	private static Regex myRegex = new Regex("\\w*$");

	/// <summary>
	/// Returns the index of the first tier, searching all but the last, whose count exceeds the
	/// next purchase number (_ordedCount + 1). With counts [3,5,8]: ordered 2 gives 1, ordered 7
	/// hits the last count exactly and gives 3 (Length), ordered 9 gives 2 (Length - 1).
	/// </summary>
	protected int GetLockDifference()
	{
		for (int i = 0; i < slotsForLevel.Length - 1; i++)
		{
			if (_ordedCount + 1 < slotsForLevel[i].count)
			{
				return i;
			}
		}
		if (_ordedCount + 1 == slotsForLevel[slotsForLevel.Length - 1].count)
		{
			return slotsForLevel.Length;
		}
		return slotsForLevel.Length - 1;
	}

	/// <summary>
	/// Compares the total cost for count units with the balance of the item's currency; any other
	/// buy type counts as affordable.
	/// </summary>
	protected bool EnoughMoney(int count)
	{
		bool result = true;
		int cost = DefineCoast(count);
		switch (itsItem.Buy_Type)
		{
		case ShopItem.BUY_TYPE.AB:
			result = GameConstants.AlienBlood >= cost;
			break;
		case ShopItem.BUY_TYPE.Coin:
			result = GameConstants.Money >= cost;
			break;
		}
		return result;
	}

	/// <summary>
	/// Without levels the cost is count times EndPrice, truncated to int. With levels it sums the
	/// EndPrice of the next count levels starting at the order count, skipping those past the end:
	/// prices [10,20,40], ordered 1, count 3 gives 20 + 40 = 60.
	/// </summary>
	protected int DefineCoast(int count)
	{
		if (itsItem.shopItemLevel == null || itsItem.shopItemLevel.Length <= 0)
		{
			return (int)(count * itsItem.EndPrice);
		}
		int ordedCount = _ordedCount;
		int sum = 0;
		for (int i = ordedCount; i < ordedCount + count; i++)
		{
			if (i < itsItem.shopItemLevel.Length)
			{
				sum += itsItem.shopItemLevel[i].EndPrice;
			}
		}
		return sum;
	}

	/// <summary>
	/// Same per-unit prices as DefineCoast, one list entry per unit, but the leveled branch indexes
	/// levels directly without the bounds check.
	/// </summary>
	protected List<int> DefineCoastList(int count)
	{
		List<int> list = new List<int>();
		if (itsItem.shopItemLevel == null || itsItem.shopItemLevel.Length <= 0)
		{
			for (int i = 0; i < count; i++)
			{
				list.Add((int)itsItem.EndPrice);
			}
			return list;
		}
		int ordedCount = _ordedCount;
		for (int j = ordedCount; j < ordedCount + count; j++)
		{
			list.Add(itsItem.shopItemLevel[j].EndPrice);
		}
		return list;
	}

	/// <summary>
	/// Order matters: the item and its type must be set before the Set* steps, which all read them,
	/// and slotsForLevel before SetSlider, which reads it.
	/// </summary>
	public void Initialize(ShopItem itemLocal, SlotsByLevel[] itsSlots)
	{
		itsItem = itemLocal;
		_itsItemType = GetCurrentType();
		slotsForLevel = itsSlots;
		SetSlider();
		SetImage();
		SetLock();
		SetBuyDelegate();
		SetTexts();
		SetElse();
	}

	/// <summary>
	/// Shows the red marker when any active, uncompleted challenge asks the player to buy this
	/// item.
	/// </summary>
	protected virtual void SetElse()
	{
		if (redCircle != null)
		{
			redCircle.SetActive(GameConstants.Challenges.ActiveChallenges.Any((JsonClasses.Challenge x) => x.ItemID.Equals(itsItem.ID) && !x.Completed && x.Action == JsonClasses.Challenge.ACTION.Buy));
		}
	}

	private ItemType GetCurrentType()
	{
		if (id == "Sword" || id == "IncreaseSwordSlot")
		{
			return ItemType.katana;
		}
		if (id == "Helmet" || id == "IncreaseHelmetSlot")
		{
			return ItemType.helmet;
		}
		if (id == "Energy" || id == "IncreaseEnergySlot")
		{
			return ItemType.energy;
		}
		if (id == "GiftForPostVK")
		{
			return ItemType.giftForRepostVk;
		}
		if (id == "GiftForAds")
		{
			return ItemType.giftForAdv;
		}
		if (id == "GiftForReview")
		{
			return ItemType.giftForRate;
		}
		if (id == "IncreaseMeatgrinderTime")
		{
			return ItemType.meatGrinder;
		}
		if (id == "TraderCoefficient")
		{
			return ItemType.trader;
		}
		return ItemType.unknown;
	}

	protected virtual void SetTexts()
	{
		SetPrice();
	}

	/// <summary>
	/// Shows EndPrice times Count, with a count below 1 treated as 1; the product is truncated, so
	/// EndPrice 2.5 and Count 5 show 12.
	/// </summary>
	public void SetPrice()
	{
		if (price != null)
		{
			int multiplier = 1;
			if (itsItem.Count > multiplier)
			{
				multiplier = itsItem.Count;
			}
			price.text = Utils.MakeNumberBeauty((long)(itsItem.EndPrice * multiplier));
		}
	}

	/// <summary>
	/// Listeners are cleared first because Initialize can run again on the same element, and each
	/// call would otherwise add one more handler.
	/// </summary>
	protected virtual void SetBuyDelegate()
	{
		buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(OnBuyButton);
	}

	/// <summary>
	/// Checks the balance again because this also runs as the confirmation-window callback, after
	/// the balance may have changed. Buys exactly one unit at EndPrice; any exception from the
	/// purchase call is discarded, and the shop is refreshed either way.
	/// </summary>
	private void ReleaseBuy()
	{
		if (!EnoughMoney(1))
		{
			PopupOkWindow.ShowPopup(LocalizationManager.GetLocalizedValue(itsItem.ErrorMoneyText), (itsItem.Buy_Type == ShopItem.BUY_TYPE.AB) ? Utils.NeedIt.ab : Utils.NeedIt.coin);
			return;
		}
		try
		{
			Utils.OnBuyButtonClick(itsItem, _ordedCount, 1, new List<int>
			{
				(int)itsItem.EndPrice
			});
		}
		catch
		{
		}
		ShopController.UpdateShopElements();
	}

	/// <summary>
	/// Branches are tried in order: a missing balance only shows the error when there is no
	/// confirmation text and the item is not an upgrade. Upgrades open the popup whatever the
	/// balance and are checked when the popup buys. An affordable item of any other type without
	/// confirmation text does nothing.
	/// </summary>
	protected void OnBuyButton()
	{
		if (!EnoughMoney(1) && itsItem.ConfirmationText == null && itsItem.itemType != ShopItem.ItemType.upgrade)
		{
			PopupOkWindow.ShowPopup(LocalizationManager.GetLocalizedValue(itsItem.ErrorMoneyText), (itsItem.Buy_Type == ShopItem.BUY_TYPE.AB) ? Utils.NeedIt.ab : Utils.NeedIt.coin);
		}
		else if (itsItem.ConfirmationText != null)
		{
			ConfirmationWindow.ShowConfirmationWindow(itsItem, ReleaseBuy);
		}
		else if (itsItem.itemType == ShopItem.ItemType.unit)
		{
			ReleaseBuy();
		}
		else if (itsItem.itemType == ShopItem.ItemType.upgrade)
		{
			OpenPopupUpgradeWindow();
		}
	}

	/// <summary>
	/// The popup gets the start value as a delegate and PopupUpgradeBuyRelease as its buy callback.
	/// </summary>
	private void OpenPopupUpgradeWindow()
	{
		List<SliderItemDescription> itemDescriptionList = GetItemDescriptionList();
		string descr = DefineDescription();
		GetValue getStartValue = GetChangedStartValue;
		string itemIcon = itsItem.Icon;
		ShopPopupUpgradeWindow.Instance.Init(itemDescriptionList, getStartValue, PopupUpgradeBuyRelease, itemIcon, descr, itsItem);
	}

	/// <summary>
	/// Slot items use a fixed localization key; other items use their own name.
	/// </summary>
	private string DefineDescription()
	{
		if (ItsKatana || ItsHelmet || ItsEnergy)
		{
			return "Shop_UpgradePopup_maximum_amount";
		}
		return itsItem.Name;
	}

	/// <summary>
	/// One less than GetStartValue: for slot items the owned slot count minus one, otherwise the
	/// order count itself.
	/// </summary>
	private int GetChangedStartValue()
	{
		return GetStartValue() - 1;
	}

	private int GetStartValue()
	{
		if (ItsKatana)
		{
			return KatanaSlots;
		}
		if (ItsHelmet)
		{
			return HelmetSlots;
		}
		if (ItsEnergy)
		{
			return EnergySlots;
		}
		return _ordedCount + 1;
	}

	/// <summary>
	/// Slot items build three runs: one entry per owned slot, purchasable entries from slots + 1 up
	/// to the current tier's count, then one closed entry per locked tier. Example with tiers
	/// {3,1-5},{5,6-10},{8,11-99}, level 7 and 4 katana slots: one tier is locked, the current max
	/// is 5, so four owned entries, one purchasable entry carrying count 8 and required level 11,
	/// and one closed entry for count 8.
	/// </summary>
	private List<SliderItemDescription> GetItemDescriptionList()
	{
		List<SliderItemDescription> list = new List<SliderItemDescription>();
		if (ItsKatana)
		{
			for (int i = 0; i < KatanaSlots; i++)
			{
				// This branch is reached only when the current max slot count equals an owned slot
				// number, which marks that entry as the next step with the first locked tier's
				// count.
				if (i + 1 == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					int itemCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : 1);
					int forLockedCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : (-1));
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, itemCount, (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: true));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			for (int j = KatanaSlots + 1; j <= GetCurrentMaxSlotCount(); j++)
			{
				if (j == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, GetCountPerLockedSlot(0), (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			// The required level of each closed entry comes from the tier count it stands for, via
			// GetLevelPerCount.
			for (int k = 0; k < GetLockedSlotCount(); k++)
			{
				list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: false, GetCountPerLockedSlot(k), (int)itsItem.EndPrice, 0, GetImage(justKnot), GetImage(justGreyKnot), null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				if (GetCountPerLockedSlot(k) != -1)
				{
					int countPerLockedSlot = GetCountPerLockedSlot(k);
					list[list.Count - 1].overrideIndex = countPerLockedSlot;
					list[list.Count - 1].requiredCount = GetLevelPerCount(list[list.Count - 1].overrideIndex);
				}
			}
		}
		else if (ItsHelmet)
		{
			for (int i = 0; i < HelmetSlots; i++)
			{
				if (i + 1 == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					int itemCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : 1);
					int forLockedCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : (-1));
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, itemCount, (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: true));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			for (int j = HelmetSlots + 1; j <= GetCurrentMaxSlotCount(); j++)
			{
				if (j == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, GetCountPerLockedSlot(0), (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			for (int k = 0; k < GetLockedSlotCount(); k++)
			{
				list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: false, GetCountPerLockedSlot(k), (int)itsItem.EndPrice, 0, GetImage(justKnot), GetImage(justGreyKnot), null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				if (GetCountPerLockedSlot(k) != -1)
				{
					int countPerLockedSlot = GetCountPerLockedSlot(k);
					list[list.Count - 1].overrideIndex = countPerLockedSlot;
					list[list.Count - 1].requiredCount = GetLevelPerCount(list[list.Count - 1].overrideIndex);
				}
			}
		}
		else if (ItsEnergy)
		{
			for (int i = 0; i < EnergySlots; i++)
			{
				if (i + 1 == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					int itemCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : 1);
					int forLockedCount = ((i + 1 == GetCurrentMaxSlotCount()) ? GetCountPerLockedSlot(0) : (-1));
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, itemCount, (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: true));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			for (int j = EnergySlots + 1; j <= GetCurrentMaxSlotCount(); j++)
			{
				if (j == GetCurrentMaxSlotCount() && 1 <= GetLockedSlotCount())
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, GetCountPerLockedSlot(0), (int)itsItem.EndPrice, GetLevelPerCount(list.Count + 1), GetImage(justKnot), GetImage(justKnot), GetImage(justRedKnot), -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				}
				else
				{
					list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 1, (int)itsItem.EndPrice, -1, null, null, null, -1, -1, islocked: false, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
				}
			}
			for (int k = 0; k < GetLockedSlotCount(); k++)
			{
				list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: false, GetCountPerLockedSlot(k), (int)itsItem.EndPrice, 0, GetImage(justKnot), GetImage(justGreyKnot), null, -1, -1, islocked: true, -1, 1, showTimerUpgrading: false, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: false));
				if (GetCountPerLockedSlot(k) != -1)
				{
					int countPerLockedSlot = GetCountPerLockedSlot(k);
					list[list.Count - 1].overrideIndex = countPerLockedSlot;
					list[list.Count - 1].requiredCount = GetLevelPerCount(list[list.Count - 1].overrideIndex);
				}
			}
		}
		else
		{
			// Other items get a base entry first (the item's time, or a default count: the meat
			// grinder default, 0 for the trader, else 1) and then one entry per level.
			if (itsItem.Time != 0)
			{
				list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 0, 1, 0, null, null, null, -1, -1, islocked: false, itsItem.Time, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
			}
			else
			{
				int count = 1;
				if (ItsMeatGrinderTime)
				{
					count = GameConstants.Shop._MeatGrinderDefaultCount;
				}
				if (ItsTrader)
				{
					count = 0;
				}
				list.Add(new SliderItemDescription("Shop_Min_Level", isOpened: true, 0, 1, 0, null, null, null, -1, -1, islocked: false, count, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
			}
			int ordedCount = _ordedCount;
			for (int i = 0; i < itsItem.shopItemLevel.Length; i++)
			{
				// A level is opened once the player's last level reaches it and counts as bought
				// when its index is below the order count; the trader shows Price instead of
				// EndPrice.
				bool levelOpened = GameConstants.lastLevel >= itsItem.shopItemLevel[i].Level;
				bool isCurrentLevel = levelOpened && (itsItem.shopItemLevel.ElementAtOrDefault(i + 1) == null || GameConstants.lastLevel < itsItem.shopItemLevel.ElementAtOrDefault(i + 1).Level);
				bool isBought = ordedCount > i;
				bool hasNext = itsItem.shopItemLevel.Length - 1 > i;
				int level = itsItem.shopItemLevel.ElementAtOrDefault(i).Level;
				list.Add(new SliderItemDescription("Shop_Min_Level", levelOpened, itsItem.shopItemLevel[i].Multiplier, ItsTrader ? itsItem.shopItemLevel[i].Price : itsItem.shopItemLevel[i].EndPrice, level, GetImage(justKnot), GetImage(justGreyKnot), GetImage(justRedKnot), -1, -1, islocked: false, itsItem.shopItemLevel[i].Multiplier + itsItem.Time, 1, showTimerUpgrading: true, GetImage(bigLockPath), GetImage(smallLockPath), overrideIfLocked: isBought));
			}
		}
		return list;
	}

	/// <summary>
	/// Returns min_level of the first tier whose count is at least count, else the last tier's;
	/// with counts [3,5,8], count 6 picks the third tier.
	/// </summary>
	private int GetLevelPerCount(int count)
	{
		for (int i = 0; i < slotsForLevel.Length; i++)
		{
			if (count <= slotsForLevel[i].count)
			{
				return slotsForLevel[i].min_level;
			}
		}
		return slotsForLevel[slotsForLevel.Length - 1].min_level;
	}

	/// <summary>
	/// Locked tiers form the tail of slotsForLevel, so index 0 is the first locked tier; -1 when
	/// the index runs past the end.
	/// </summary>
	private int GetCountPerLockedSlot(int index)
	{
		if (slotsForLevel.Length <= index + (slotsForLevel.Length - GetLockedSlotCount()))
		{
			return -1;
		}
		return slotsForLevel[index + (slotsForLevel.Length - GetLockedSlotCount())].count;
	}

	/// <summary>
	/// Tiers after the last one whose level range contains forLevel count as locked; if no range
	/// contains it, every tier counts as locked.
	/// </summary>
	private int GetLockedSlotCount(int forLevel = -1)
	{
		if (forLevel == -1)
		{
			forLevel = GameConstants.lastLevel;
		}
		int openedCount = 0;
		for (int i = 0; i < slotsForLevel.Length; i++)
		{
			if (slotsForLevel[i].min_level <= forLevel && forLevel <= slotsForLevel[i].max_level)
			{
				openedCount = i + 1;
			}
		}
		return slotsForLevel.Length - openedCount;
	}

	private int GetMaxSlotCount()
	{
		return slotsForLevel[slotsForLevel.Length - 1].count;
	}

	/// <summary>
	/// Count of the first tier whose level range holds the player's last level, falling back to the
	/// last tier's count.
	/// </summary>
	private int GetCurrentMaxSlotCount()
	{
		for (int i = 0; i < slotsForLevel.Length; i++)
		{
			if (slotsForLevel[i].min_level <= GameConstants.lastLevel && GameConstants.lastLevel <= slotsForLevel[i].max_level)
			{
				return slotsForLevel[i].count;
			}
		}
		return slotsForLevel[slotsForLevel.Length - 1].count;
	}

	/// <summary>
	/// Multiplier of the last level in the batch (index _ordedCount - 1 + countToBuy): ordered 2
	/// and buying 3 reads level 4. Falls back to 1 without levels or past the end.
	/// </summary>
	private int DefineNextMultiplier(int countToBuy)
	{
		if (itsItem.shopItemLevel == null || _ordedCount - 1 + countToBuy >= itsItem.shopItemLevel.Length)
		{
			return 1;
		}
		return itsItem.shopItemLevel[_ordedCount - 1 + countToBuy].Multiplier;
	}

	/// <summary>
	/// Callback of the upgrade popup with the chosen count; the cost list is built before the
	/// balance check, and GetLockDifference goes along as a delegate. Any other item type only
	/// increments the katana slot counter.
	/// </summary>
	private void PopupUpgradeBuyRelease(int count)
	{
		List<int> coastList = DefineCoastList(count);
		if (EnoughMoney(count))
		{
			if (itsItem.itemType == ShopItem.ItemType.upgrade)
			{
				Utils.OnBuyButtonClick(itsItem, _ordedCount, DefineNextMultiplier(count), coastList, GetLockDifference);
			}
			else
			{
				GameConstants.KatanaSlot++;
			}
			ShopController.UpdateMe(this);
		}
		else
		{
			PopupOkWindow.ShowPopup(LocalizationManager.GetLocalizedValue(itsItem.ErrorMoneyText), (itsItem.Buy_Type == ShopItem.BUY_TYPE.AB) ? Utils.NeedIt.ab : Utils.NeedIt.coin);
		}
	}

	private void SetLock()
	{
		if (lockImage != null)
		{
			lockImage.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Called from Initialize and every FixedUpdate while the shop is open; the Inited check lets
	/// the leveled slider be built only once, after which only its value changes.
	/// </summary>
	private void SetSlider()
	{
		if (progressSlider == null)
		{
			return;
		}
		progressSlider.minValue = 0f;
		if (ItsKatana)
		{
			progressSlider.maxValue = KatanaSlots;
			progressSlider.value = GameConstants.Katana;
		}
		else if (ItsHelmet)
		{
			progressSlider.maxValue = HelmetSlots;
			progressSlider.value = GameConstants.Helmet;
		}
		else if (ItsEnergy)
		{
			progressSlider.maxValue = EnergySlots;
			progressSlider.value = GameConstants.Energy;
		}
		else if (itsItem.shopItemLevel != null && itsItem.shopItemLevel.Length > 1 && !progressSlider.Inited)
		{
			List<SliderItemDescription> list = new List<SliderItemDescription>();
			if (itsItem.Time != 0)
			{
				list.Add(new SliderItemDescription(null, isOpened: true, -1, -1, -1, null, null, null, -1, itsItem.Time, islocked: true, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
			}
			else
			{
				int count = 1;
				if (ItsMeatGrinderTime)
				{
					count = GameConstants.Shop._MeatGrinderDefaultCount;
				}
				if (ItsTrader)
				{
					count = 0;
				}
				list.Add(new SliderItemDescription(null, isOpened: true, -1, -1, -1, null, null, null, -1, count, islocked: true, -1, 1, showTimerUpgrading: false, null, null, overrideIfLocked: false));
			}
			for (int i = 0; i < itsItem.shopItemLevel.Length; i++)
			{
				list.Add(new SliderItemDescription(null, isOpened: true, -1, -1, -1, null, null, null, -1, itsItem.shopItemLevel[i].Multiplier + itsItem.Time, islocked: true, -1, 1, showTimerUpgrading: true, null, null, overrideIfLocked: false));
			}
			progressSlider.Init(list, GetChangedStartValue);
			progressSlider.value = _ordedCount;
		}
		else
		{
			progressSlider.value = _ordedCount;
		}
		// Shows, e.g., "3 / 5" for three of five slots.
		sliderText.text = progressSlider.value + " / " + progressSlider.maxValue;
	}

	private void SetImage()
	{
		if (itemImage != null)
		{
			itemImage.sprite = GetImage(itsItem.Icon);
			itemImage.SetNativeSize();
		}
	}

	/// <summary>
	/// Only paths under the shop folder are looked up in the atlas by their trailing name, e.g.
	/// ".../Popup/grey_knot" looks for "grey_knot". Other paths, and names missing from the atlas,
	/// fall back to loading the full path from Resources.
	/// </summary>
	public static Sprite GetImage(string path)
	{
		if (allSprites == null)
		{
			allSprites = Resources.LoadAll<Sprite>(pathToShopAtlas).ToList();
		}
		shortName = myRegex.Match(path).Value;
		bool isInShop = path.Contains(inShop);
		Sprite sprite = allSprites.Find((Sprite x) => x.name == shortName);
		if (sprite != null && isInShop)
		{
			return sprite;
		}
		return Resources.Load<Sprite>(path);
	}

	private void Start()
	{
		ShopController.Instance.AddShopElement(this);
	}

	/// <summary>
	/// When the controller is not there yet, the refresh waits one frame so the controller can be
	/// created first.
	/// </summary>
	private void OnEnable()
	{
		if (ShopController.Instance != null)
		{
			ShopController.UpdateMe(this);
		}
		else
		{
			StartCoroutine(AfterFrame(delegate
			{
				ShopController.UpdateMe(this);
			}));
		}
	}

	private IEnumerator AfterFrame(System.Action makeMe)
	{
		yield return null;
		makeMe();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Redraws the slider while the shop panel is open, so counts changed elsewhere appear without
	/// a new Initialize.
	/// </summary>
	private void FixedUpdate()
	{
		if (MainMenu.Instance.shopAppearable.Opened)
		{
			SetSlider();
		}
	}
}
