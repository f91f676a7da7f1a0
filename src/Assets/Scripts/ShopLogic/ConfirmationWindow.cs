/*
 * A single window that ShowConfirmationWindow refills and reopens for each purchase, reached
 * through the Instance set in Awake. The OpenableWindow animates the opening and closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to confirm a shop purchase (the item's ConfirmationText and its price).
/// </summary>
public class ConfirmationWindow : MonoBehaviour
{
    public OpenableWindow itsOpenable;
    public Text itsText;
    public Text price;
    public Button yesButton;
    public Button noButton;

    public static ConfirmationWindow Instance;

    public static void ShowConfirmationWindow(JsonClasses.ShopItem item, Action onConfirm)
    {
        Instance.ShowNow(item, onConfirm);
    }

    private void ShowNow(JsonClasses.ShopItem item, Action onConfirm)
    {
        itsText.text = LocalizationManager.GetLocalizedValue(item.ConfirmationText);
        // The cast drops the fraction of the float price.
        price.text = Utils.MakeNumberBeauty((long)item.EndPrice);

        // Old listeners are cleared first, so Yes runs only this purchase's onConfirm and not
        // those of earlier ones.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() =>
        {
            // The window starts closing before the purchase runs.
            CloseWindow();
            onConfirm();
        });
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(CloseWindow);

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
