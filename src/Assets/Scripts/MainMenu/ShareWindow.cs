using UnityEngine;

/// <summary>
/// The "share the game" window, opened from the menu's share panel and the shop's share gift.
/// </summary>
public class ShareWindow : MonoBehaviour
{
    public static ShareWindow Instance;

    public GameObject window;

    private void Awake()
    {
        Instance = this;
    }

    public static void ShowNow()
    {
        Instance.window.SetActive(true);
    }

    public void CloseWindow()
    {
        window.SetActive(false);
    }
}
