using System;
using UnityEngine;

/// <summary>
/// The "how to play" window of the Game and Tutorial scenes: the game shows it once (HowToPlayBeenShowed),
/// the tutorial shows it and goes on when the player closes it.
/// </summary>
public class HowToPlayWindow : MonoBehaviour
{
    public static HowToPlayWindow Instance;

    public GameObject window;

    private Action _onClose;

    private void Awake()
    {
        Instance = this;
    }

    public static void Open()
    {
        Open(null);
    }

    public static void Open(Action onClose)
    {
        Instance._onClose = onClose;
        Instance.window.SetActive(true);
    }

    public void CloseWindow()
    {
        window.SetActive(false);
        GameConstants.HowToPlayBeenShowed = true;
        ToTheTop.SaveLoadData.SaveHowToPlayBeenShowed();
        if (_onClose != null)
        {
            _onClose();
        }
    }
}
