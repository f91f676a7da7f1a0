/*
 * Opens or closes a window by moving it to its opened or closed marker. If a background is
 * assigned, the background is faded and the optional callback is chained to that fade. Without a
 * background, the callback goes to ActionOnContactMake for the window and the marker. Only windows
 * with a background, and only while MainMenu.Instance exists, change the shared windowOpened flag
 * and hide or show the menu panels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OpenableWindow : MonoBehaviour {
    public Graphic background;
    public GameObject window;
    public GameObject openedPosition;
    public GameObject closedPosition;
    /// <summary>
    /// One value is shared by every instance, so the most recent open or close of a window with a
    /// background decides it.
    /// </summary>
    public static bool windowOpened = false;

    public void OpenMe(Action onOpen = null) {
        MakeBeforeOpen();
        MoveExtension.SmoothMove(window.transform, openedPosition.transform,
            GameConstants.MovePanelTime);
        if (background != null) {
            background.SmoothChangeTransparency(window.transform, openedPosition.transform,
                GameConstants.DefaultMaxTransparency, onOpen);
        }
        else if (onOpen != null) {
            ActionOnContactExtension.ActionOnContactMake(window.transform, openedPosition.transform, onOpen, false);
        }
    }

    public void CloseMe(Action onClose = null) {
        MakeBeforeClose();
        MoveExtension.SmoothMove(window.transform, closedPosition.transform,
            GameConstants.MovePanelTime);
        if (background != null) {
            background.SmoothChangeTransparency(window.transform, closedPosition.transform,
                0f, onClose);
        }
        else if (onClose != null) {
            ActionOnContactExtension.ActionOnContactMake(window.transform, closedPosition.transform, onClose, false);
        }
    }

    private void MakeBeforeOpen() {
        if (MainMenu.Instance != null && background != null) {
            windowOpened = true;
            MainMenu.Instance.ClosePanels(true);
        }
    }

    private void MakeBeforeClose() {
        if (MainMenu.Instance != null && background != null) {
            windowOpened = false;
            MainMenu.Instance.OpenPanels(true);
        }
    }

    private void Start() {
    }

    private void Update() {
    }
}
