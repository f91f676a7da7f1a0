using UnityEngine;

/// <summary>
/// The window that asks a player who died early and has not passed the tutorial to pass it (Enemy shows it once).
/// </summary>
public class NeedPassTutorial : MonoBehaviour
{
    public static NeedPassTutorial Instance;

    public GameObject window;

    private void Awake()
    {
        Instance = this;
    }

    public static void Open()
    {
        Instance.window.SetActive(true);
    }

    public void CloseWindow()
    {
        window.SetActive(false);
    }
}
