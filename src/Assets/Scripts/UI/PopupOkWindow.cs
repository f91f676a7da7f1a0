/*
 * Shows a message popup with an OK button and, optionally, a second button leading to the shop.
 * The static ShowPopup calls do nothing until Awake has set Instance. Each show clears earlier OK
 * listeners before adding a new one, then opens the window. Closing hides the panel only once the
 * close finishes. Escape also closes the popup while it is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupOkWindow : MonoBehaviour
{
    public Text itsText;
    public OpenableWindow itsOpenable;
    public GameObject itsPanel;
    public Button okButton;
    public Button buyMoreButton;

    public static PopupOkWindow Instance;

    System.Action myOnOk;

    public static void ShowPopup(string text, Utils.NeedIt needMe = Utils.NeedIt.none)
    {
        if (Instance != null)
        {
            Instance.ShowPopupNow(text, needMe);
        }
    }

    public static void ShowPopup(string text, System.Action onOk)
    {
        if (Instance != null)
        {
            Instance.ShowPopupNow(text, onOk);
        }
    }

    private void ShowPopupNow(string text, System.Action onOk)
    {
        itsText.text = text;
        itsOpenable.OpenMe(null);
        itsPanel.SetActive(true);
        okButton.onClick.RemoveAllListeners();
        // The callback is kept so Escape in Update can run it too. The other overload resets this
        // to null so a callback from an earlier popup is not run again.
        myOnOk = onOk;

        okButton.onClick.AddListener(() =>
        {
            CloseWindow(onOk);
        });

        HideAdditionalButton();
    }

    private void ShowPopupNow(string text, Utils.NeedIt needMe)
    {
        itsText.text = text;
        itsOpenable.OpenMe(null);
        itsPanel.SetActive(true);
        okButton.onClick.RemoveAllListeners();
        myOnOk = null;

        okButton.onClick.AddListener(() =>
        {
            CloseWindow();
        });

        // A nonzero NeedIt value shows the shop button; zero hides any button left visible by an
        // earlier popup.
        if(needMe != 0)
            ShowAdditionalButton(needMe);
        else
            HideAdditionalButton();
    }

    private void HideAdditionalButton()
    {
        buyMoreButton.gameObject.SetActive(false);
    }

    private void ShowAdditionalButton(Utils.NeedIt needMe)
    {
        if (needMe == 0)
            return;

        buyMoreButton.gameObject.SetActive(true);
        buyMoreButton.onClick.RemoveAllListeners();

        buyMoreButton.onClick.AddListener(() =>
        {
            OpenRealMoneyShopNow();
        });
    }

    private void OpenRealMoneyShopNow()
    {
        CloseWindow(() =>
        {
            // If the shop is already open it switches straight to tab 4; otherwise
            // firstTabOverride makes the shop open on that tab.
            if (MainMenu.Instance.shopAppearable.Opened)
            {
                ShopController.Instance.gameObject.GetComponent<TabsControl>().OpenTab(4);
            }
            else
            {
                TabsControl.firstTabOverride = 4;
                MainMenu.Instance.shopAppearable.Open();
            }
        });
    }

    public void CloseWindow(System.Action onClose = null)
    {
        // Deactivating the panel and running onClose wait for CloseMe's callback, so follow-up
        // actions start only after closing.
        itsOpenable.CloseMe(()=>{
            itsPanel.SetActive(false);
            if(onClose != null)
                onClose();
        });
    }

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && gameObject.AmIActive())
        {
            CloseWindow();

            // Unlike the OK button, Escape runs the callback right away rather than after the
            // close completes.
            if(myOnOk != null)
                myOnOk();
        }
    }
}
