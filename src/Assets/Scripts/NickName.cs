/*
 * When enabled, the script slides the nickname window to its open marker, fades its background in
 * and sets a static flag. Pressing Escape or clicking OK closes the window, and OK first stores a
 * non-blank name and reports it through Telemetry. Closing slides and fades the window out and
 * restarts the main menu's effects. It also passes OnClose to the fade, which clears the flag,
 * shows tips if settings allow, and destroys this object.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NickName : MonoBehaviour {
    public InputField Name;
    public GameObject Tips;
    /// <summary>
    /// The flag is set in OnEnable and cleared only in OnClose, so it stays true while the closing
    /// animation runs.
    /// </summary>
    public static bool nickNameOpened = false;
    public GameObject nickNameWindow;
    public GameObject nickNameWindowOpenedPosition;
    public GameObject nickNameWindowClosedPosition;
    public Graphic nickNameBackground;

    private void OnEnable() {
        nickNameOpened = true;
        MoveExtension.SmoothMove(nickNameWindow.transform, nickNameWindowOpenedPosition.transform,
            GameConstants.MovePanelTime);
        nickNameBackground.SmoothChangeTransparency(nickNameWindow.transform, nickNameWindowOpenedPosition.transform,
            GameConstants.DefaultMaxTransparency);
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && ExtensionCloseable.AmIActive(gameObject)) {
            CloseWindow();
        }
    }

    public void OnOkClick() {
        SetNickName();
        CloseWindow();
    }

    public void CloseWindow() {
        MoveExtension.SmoothMove(nickNameWindow.transform, nickNameWindowClosedPosition.transform,
            GameConstants.MovePanelTime);
        nickNameBackground.SmoothChangeTransparency(nickNameWindow.transform, nickNameWindowClosedPosition.transform,
            GameConstants.DefaultMinTransparency, OnClose);
        MainMenu.Instance.StartOpenMenuEffects();
    }

    private void OnClose() {
        nickNameOpened = false;
        if (GameConstants.Settings.isTipsOn) {
            Tips.SetActive(true);
        }
        Destroy(gameObject);
    }

    private void SetNickName() {
        // A name like "  " is rejected. A name like " Bob " is stored with its spaces.
        if (!string.IsNullOrEmpty(Name.text)
            && !IsEmptyOrWhiteSpace(Name.text)) {
            GameConstants.Settings.Name = Name.text;
            Telemetry.UpdateNickName();
        }
    }

    public static bool IsEmptyOrWhiteSpace(string value) {
        if (value == null) {
            return true;
        }
        // All returns true for an empty string, so "" counts as blank. For "a b" it returns false
        // because 'a' is not whitespace.
        return value.All(char.IsWhiteSpace);
    }
}
