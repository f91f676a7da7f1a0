/*
 * Shows a real-money shop item and sends purchases to ShopController. Start registers the element,
 * sets the button state and hides the coin count for non-consumable items. FixedUpdate keeps
 * rechecking AdditionalBuyCheck, which treats the coin doubler, blood doubler and ad removal as
 * owned once their game flags are set, and then locks the button with the deactivated sprite and
 * an ordered label.
 */
using UnityEngine;
using UnityEngine.UI;
using ToTheTop;
using UnityEngine.Purchasing;

public class ShopElementRealMoney : ShopElement
{
    public Text countOfMoneyToBuy;
    public Text costWithSymbol;
	public Image buttonImage;
	public Sprite deactiveButton;


    void Start ()
	{
		ShopController.Instance.AddShopElement(this);
		SetActualButtonColor();
		JustSomeSettings();
	}

	private void Update()
	{
	}

	private void FixedUpdate()
	{
		SetActualButtonColor();
	}

	void JustSomeSettings()
	{
		if (itsItem.IAPType == "NonConsumable")
		{
			countOfMoneyToBuy.gameObject.SetActive(false);
		}


	}

	void SetActualButtonColor()
	{
		// Once the button is disabled it stays disabled here, which also keeps this
		// per-physics-step poll cheap.
		if (!buyButton.interactable)
			return;
	
		if (itsItem.IAPType == "NonConsumable")
		{
			if (!AdditionalBuyCheck(itsItem))
			{
				buyButton.interactable = false;
				// The sprite comparison makes the swap and the text refresh happen once instead of
				// on every step.
				if (buttonImage != null && deactiveButton != null && buttonImage.sprite != deactiveButton)
				{
					buttonImage.sprite = deactiveButton;
					SetTexts();
				}
			}
			else
			{
				buyButton.interactable = true;
			}
		}

	}
    protected override void SetTexts()
    {
        countOfMoneyToBuy.text = Utils.MakeNumberBeauty(itsItem.Coin);
        costWithSymbol.text = ShopController.Instance.GetLocalizedPrice(itsItem.ID);

		// An owned one-time item shows the localized ordered text in place of its price.
		if (!AdditionalBuyCheck(itsItem))
		{
			costWithSymbol.text = LocalizationManager.GetLocalizedValue("Shop_Ordered_Text");
		}

    }

    protected override void SetBuyDelegate()
    {
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(BuyRelease);
    }

	private void BuyRelease()
	{
		// Exceptions from BuyProductID are caught and dropped, so a failed call leaves the click
		// with no effect.
		if (!AdditionalBuyCheck(itsItem))
			return;

		try
		{
			ShopController.Instance.BuyProductID(itsItem.ID);
		}
		catch {}
	}

	// чекаем на совпадения с вариантами предустановленных итемов (так же покупаются на реальную валюту, 
	// но через игровую валюту). Например если мы хотим вкл/выкл. рекламу или мультипликатор монет.
	public static bool AdditionalBuyCheck(JsonClasses.ShopItem shopItem)
	{
		// A multiplier of 1 means the doubler isn't owned yet; a MoneyMultiplier of 2, for
		// example, returns false and blocks the coinx2 purchase. Any ID not listed here returns
		// true.
		if (shopItem.ID.Equals("com.belvatra.climbordie.coinx2"))
		{
			return GameConstants.Shop.MoneyMultiplier == 1;
		}

		if (shopItem.ID.Equals("com.belvatra.climbordie.alienbloodx2"))
		{
			return GameConstants.Shop.AlienBloodMultiplier == 1;
		}

		if (shopItem.ID.Equals("com.belvatra.climbordie.removeads"))
		{
			return !GameConstants.Shop.RemoveAds;
		}

		return true;
	}


}
