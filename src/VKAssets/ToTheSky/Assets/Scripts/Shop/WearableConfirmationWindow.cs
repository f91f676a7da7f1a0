/*
 * Fills one shared window with a shop item's image, localized name and description, then sets the
 * action button by the item's state. An item not yet bought shows its price, a bought item shows a
 * localized label, and the worn item gets a disabled button. Awake must have set Instance before
 * ShowConfirmationWindow is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a sword or helmet with its description: not bought yet, its button buys it for the price;
/// bought, the button wears it; already worn, the button only says so.
/// </summary>
public class WearableConfirmationWindow : MonoBehaviour
{
    public OpenableWindow itsOpenable;
    public Image itemImage;
    public Text itemName;
    public Text description;
    public Text actionText;
    public Button actionButton;
    public Button cancelButton;

    public static WearableConfirmationWindow Instance;

    public static void ShowConfirmationWindow(JsonClasses.ShopItem item, Action onConfirm, bool isBuyed, bool isWeared)
    {
        Instance.ShowNow(item, onConfirm, isBuyed, isWeared);
    }

    private void ShowNow(JsonClasses.ShopItem item, Action onConfirm, bool isBuyed, bool isWeared)
    {
        itemImage.sprite = ShopElement.GetImage(item.Icon);
        itemName.text = LocalizationManager.GetLocalizedValue(item.Name);
        description.text = LocalizationManager.GetLocalizedValue(item.Description);
        // The price shows whenever isBuyed is false, whatever isWeared says. EndPrice is cast to
        // long, which drops any fraction before formatting.
        actionText.text = isBuyed ? LocalizationManager.GetLocalizedValue(isWeared ? "Shop_info" : "Shop_select") : Utils.MakeNumberBeauty((long)item.EndPrice);
        actionButton.interactable = !isWeared;

        // Listeners are cleared first because the same buttons are reused on every show. Without
        // this, onConfirm actions from earlier shows would fire as well.
        actionButton.onClick.RemoveAllListeners();
        actionButton.onClick.AddListener(() =>
        {
            CloseWindow();
            onConfirm();
        });
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(CloseWindow);

        itsOpenable.window.SetActive(true);
        itsOpenable.OpenMe(null);
    }

    public void CloseWindow()
    {
        itsOpenable.CloseMe(() => itsOpenable.window.SetActive(false));
    }

    private void Awake()
    {
        Instance = this;
    }
}
