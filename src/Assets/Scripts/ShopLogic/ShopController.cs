/*
 * Holds the shop data and runs the real-money store. Awake parses the shop items into the static
 * _shopItems, which UpdateMe, InitializePurchasing and ProcessPurchase all read, so it must run
 * before any of them. Shop elements register through AddShopElement and are refreshed from that
 * data. Unity IAP calls back OnInitialized, which stores the controller; BuyProductID and
 * GetLocalizedPrice do nothing useful until then. ProcessPurchase grants a product, saves and
 * refreshes every registered element.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToTheTop;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The shop: holds the shop items' data, keeps the shop elements up to date and is the store listener
/// for the real-money products.
/// </summary>
public class ShopController : MonoBehaviour, IStoreListener
{
    public Text PopupText;
    public float scaleUpTime = 0.2f;
    public float scaleNoneTime = 1f;
    public float scaleDownTime = 0.2f;

    public static ShopController Instance;
    public static JsonClasses.ShopItems _shopItems;

    private static string pathToShopItems = "JsonData/ShopItems";
    private IStoreController storeController;

    protected List<ShopElement> shopElements = new List<ShopElement>();

    private void Awake()
    {
        Instance = this;
        // Parsing happens before InitializePurchasing, because the product list is built from
        // these items.
        _shopItems = JsonUtility.FromJson<JsonClasses.ShopItems>(Resources.Load<TextAsset>(pathToShopItems).text);
        InitializePurchasing();
    }

    public static void UpdateMe(ShopElement element)
    {
        // The element's id must match an item's ID: with no match, First throws
        // InvalidOperationException.
        element.Initialize(_shopItems.shopItemsList.First(x => x.ID == element.id), element.slotsForLevel);
    }

    public static void UpdateShopElements()
    {
        // Destroyed elements compare equal to null through Unity's == operator, so they are
        // dropped here before being touched.
        Instance.shopElements.RemoveAll(x => x == null);
        foreach (ShopElement element in Instance.shopElements)
        {
            UpdateMe(element);
        }
    }

    public void AddShopElement(ShopElement element)
    {
        // Registering the same element twice keeps one entry, but it is refreshed on every call.
        if (!shopElements.Contains(element))
        {
            shopElements.Add(element);
        }
        UpdateMe(element);
    }

    public void ShowAchievementEffect(string imagePath)
    {
        GameObject AchievementObj = Instantiate(Resources.Load("Prefabs/Effects/AchievementsEffect"), transform) as GameObject;
        AchievementEffect achievementEffect = AchievementObj.GetComponent<AchievementEffect>();
        achievementEffect.SetImagePath(imagePath);
        if (InitializeTTT.Instance != null)
            InitializeTTT.PlaySound("Sounds/medals_jingle");
    }

    public void ShowPopupText(string text)
    {
        PopupText.gameObject.SetActive(true);
        PopupText.text = text;
        if (textAnimation != null)
        {
            // Stopping the running animation keeps its late SetActive(false) from hiding the new
            // text midway.
            StopCoroutine(textAnimation);
        }
        textAnimation = StartCoroutine(TextAnimation());
    }

    private Coroutine textAnimation;

    private IEnumerator TextAnimation()
    {
        // Alpha and scale are reset because a stopped animation can leave the text half shrunk.
        // With the defaults, the text grows for 0.2 s, stays 1 s and shrinks for 0.2 s, 1.4 s in
        // all.
        PopupText.color = new Color(1, 1, 1, 1);
        PopupText.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        Tween.ScaleTo(PopupText.gameObject, new Vector3(1f, 1f, 1f), scaleUpTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleUpTime);

        yield return new WaitForSeconds(scaleNoneTime);
        Tween.ScaleTo(PopupText.gameObject, new Vector3(0f, 0f, 1f), scaleDownTime, Tween.EaseType.CubeIn);
        yield return new WaitForSeconds(scaleDownTime);
        PopupText.gameObject.SetActive(false);
    }

    #region Purchasing

    private void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Only items bought with money are registered as store products; coin and alien-blood
        // items never reach the store.
        foreach (JsonClasses.ShopItem item in _shopItems.shopItemsList.Where(x => x.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.Money))
        {
            // Only the exact string "NonConsumable" gives a non-consumable product; any other
            // value, including null, gives a consumable one.
            builder.AddProduct(item.ID, item.IAPType == "NonConsumable" ? ProductType.NonConsumable : ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        // storeController stays null until OnInitialized runs, and for good if initialization
        // fails.
        if (storeController == null)
        {
            Utils.LOG_ERROR("BuyProductID: the store is not initialized");
            return;
        }
        Product product = storeController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            storeController.InitiatePurchase(product);
        }
        else
        {
            Utils.LOG_ERROR("BuyProductID: product " + productId + " is not available");
        }
    }

    public string GetLocalizedPrice(string productId)
    {
        if (storeController == null)
            return string.Empty;

        Product product = storeController.products.WithID(productId);
        // An empty string means the store is not ready or does not know the id.
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Utils.LOG_ERROR("Purchasing is not initialized: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        // The three fixed ids set a flag or a multiplier of 2 rather than adding to it, so buying
        // one again changes nothing. Any other id is treated as a coin pack: its item's Coin is
        // added to Money.
        if (id == "com.belvatra.climbordie.coinx2")
        {
            GameConstants.Shop.MoneyMultiplier = 2;
        }
        else if (id == "com.belvatra.climbordie.alienbloodx2")
        {
            GameConstants.Shop.AlienBloodMultiplier = 2;
        }
        else if (id == "com.belvatra.climbordie.removeads")
        {
            GameConstants.Shop.RemoveAds = true;
        }
        else
        {
            GameConstants.Money += _shopItems.shopItemsList.First(x => x.ID == id).Coin;
        }
        // Saving comes before Complete is returned, because Complete tells Unity IAP that the
        // product was delivered, and the store does not offer the purchase again.
        SaveLoadData.SaveData();
        UpdateShopElements();
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Utils.LOG_ERROR("Purchase of " + product.definition.id + " failed: " + failureReason);
    }

    #endregion
}
