using UnityEngine;

/// <summary>
/// The "quit the game?" window of the main menu (the close button and Escape open it).
/// </summary>
public class ExitGameWindow : MonoBehaviour
{
    public void ShowQuitGameWindow()
    {
        gameObject.SetActive(true);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void CloseWindow()
    {
        gameObject.SetActive(false);
    }
}
