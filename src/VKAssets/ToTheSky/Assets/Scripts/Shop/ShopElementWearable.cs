/*
 * Shows a wearable item with buy or wear controls and marks whether it is worn. Awake caches the
 * button sprites, initializes the wearable data, sets the buttons and shining, and hooks up the
 * wear click handler; Start registers the element with ShopController. Both buttons open
 * WearableConfirmationWindow, passing WearIt when the item is owned and OnBuyButton when it isn't.
 * Wearing updates GameConstants.WearbaleItems and refreshes every shop element, and SetElse then
 * paints the info button red when the item is worn and yellow when it isn't.
 */
using UnityEngine;
using UnityEngine.UI;
using ToTheTop;

public class ShopElementWearable : ShopElement
{
    public GameObject itsShining;
    public GameObject itsBuyButton;
    public GameObject itsWearButton;

    public Sprite moneyBag;
    public Sprite bloodIcon;
    public Image priceIcon;

    public Button itsWearButtonButton;

    public Text description;
    public Text itemName;

    public Text selectedText;

    protected Image wearInfoButton;

    /// <summary>
    /// These are static, so each sprite is loaded once and shared by every instance.
    /// </summary>
    protected static Sprite yellowButton;
    protected static Sprite redButton;

    protected bool isBuyed
    {
        get
        {
            return GameConstants.WearbaleItems.BuyedItems.Exists(x=>x.Id == itsItem.ID);
        }
    }

    protected bool isWeared
    {
        get
        {
            // Each slot in PlacesToWear is checked; missing or null slots are skipped, and a match
            // in any slot counts as worn.
            foreach (var placeToWear in GameConstants.WearbaleItems.PlacesToWear)
            {
                if (GameConstants.WearbaleItems.PuttedOnItems.ContainsKey(placeToWear) 
                    && GameConstants.WearbaleItems.PuttedOnItems[placeToWear] != null  
                    && GameConstants.WearbaleItems.PuttedOnItems[placeToWear].Id == itsItem.ID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void Awake()
    {
        // LoadButtons has to run first because SetButtonsActualState writes wearInfoButton, and
        // InitIfNeeded has to come before any read of owned or worn state.
        LoadButtons();
        GameConstants.WearbaleItems.InitIfNeeded();
        SetButtonsActualState();
        SetShining();
        SetWearButtonDelegate();
    }

    private void Start()
    {
        ShopController.Instance.AddShopElement(this);
    }

    private void LoadButtons()
    {
        if (yellowButton == null)
        {
			yellowButton = GetImage("Textures/UI/Shop/ItemsTab/shopItemsJustButton");
        }

        if (redButton == null)
        {
			redButton = GetImage("Textures/UI/Shop/SwordsTab/shopSwordRedButton");
        }

        if (wearInfoButton == null)
        {
            // The info button's Image is found on the grandparent of selectedText.
            wearInfoButton = selectedText.transform.parent.parent.GetComponent<Image>();
        }
    }

    private void SetWearButtonDelegate()
    {
        itsWearButtonButton.onClick.RemoveAllListeners();
        itsWearButtonButton.onClick.AddListener(OpenConfirmationWindow);
    }

    private void WearIt()
    {
        GameConstants.WearbaleItems.WearOn(itsItem.ID);

        // Every element is refreshed, so a different item worn in the same place loses its shining
        // and red button.
        ShopController.UpdateShopElements();
    }

    private void SetButtonsActualState()
    {
        // Items paid with AB show the blood icon, and every other buy type shows the money bag.
        var icon = itsItem.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.AB ? bloodIcon : moneyBag;
        priceIcon.sprite = icon;
        wearInfoButton.sprite = icon;

        priceIcon.SetNativeSize();

        itsBuyButton.SetActive(!isBuyed);
        itsWearButton.SetActive(isBuyed);
        // SetShining overwrites this right after, so the shining ends up following worn state
        // rather than ownership.
        itsShining.SetActive(isBuyed);
    }

    private void SetShining()
    {
        itsShining.SetActive(isWeared);
    }

    protected override void SetBuyDelegate()
    {
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(OpenConfirmationWindow);
    }

    private void OpenConfirmationWindow()
    {
        if (isBuyed)
        {
            WearableConfirmationWindow.ShowConfirmationWindow(itsItem, WearIt, isBuyed, isWeared);
        }
        else
        {
            WearableConfirmationWindow.ShowConfirmationWindow(itsItem, OnBuyButton, isBuyed, isWeared);
        }

    }

    protected override void SetElse()
    {
        SetButtonsActualState();
        SetShining();

        // This replaces the currency icon that SetButtonsActualState just put on the info button.
        wearInfoButton.sprite = isWeared ? redButton : yellowButton;
    }

    private void Update()
    {

    }

    protected override void SetTexts()
    {
        SetPrice();

        itemName.text = LocalizationManager.GetLocalizedValue(itsItem.Name);
        description.text = LocalizationManager.GetLocalizedValue(itsItem.Description);

        // A worn item shows the Shop_info text, and any other item shows Shop_select.
        selectedText.text = LocalizationManager.GetLocalizedValue(isWeared ? "Shop_info" : "Shop_select");
    }

}
