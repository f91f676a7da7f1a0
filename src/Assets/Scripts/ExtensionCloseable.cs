using System.Collections.Generic;
using UnityEngine;

public static class ExtensionCloseable
{
    /// <summary>
    /// Asked after Escape: is this the window on top, the one this Escape is for? A window shows through a Canvas: its own,
    /// its panel's (a child's) or, for an object that is a part of a window, the window's above it. A window with its own
    /// Canvas lies under every canvas shown inside it, and any window lies under the canvases shown after it, but a part's
    /// own tabs and lists. The answer reads the canvases as the last frame left them (InitializeTTT.shownCanvases), so one
    /// Escape acts on one window even when that window closes at once.
    /// </summary>
    public static bool AmIActive(this GameObject window)
    {
        Canvas canvas = window.GetComponent<Canvas>();
        foreach (Transform child in window.transform)
        {
            if (canvas == null)
            {
                canvas = child.GetComponent<Canvas>();
            }
        }
        if (canvas == null)
        {
            canvas = window.GetComponentInParent<Canvas>();
        }
        int shownSince;
        if (canvas == null || !InitializeTTT.shownCanvases.TryGetValue(canvas, out shownSince))
        {
            return false;
        }
        foreach (KeyValuePair<Canvas, int> shown in InitializeTTT.shownCanvases)
        {
            bool inside = shown.Key != canvas && shown.Key.transform.IsChildOf(window.transform);
            bool over = canvas.gameObject == window ? inside || shown.Value > shownSince : !inside && shown.Value > shownSince;
            if (over)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// At each frame's end: keeps the shown canvases with the frame each was shown in.
    /// </summary>
    public static void RememberShownWindows()
    {
        Dictionary<Canvas, int> shownCanvases = new Dictionary<Canvas, int>();
        int topSince = -1;
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
        {
            if (!IsShown(canvas.gameObject))
            {
                continue;
            }
            int shownSince;
            if (!InitializeTTT.shownCanvases.TryGetValue(canvas, out shownSince))
            {
                shownSince = Time.frameCount;
            }
            shownCanvases[canvas] = shownSince;
            if (shownSince >= topSince)
            {
                topSince = shownSince;
                InitializeTTT.currentCloseableId = canvas.gameObject.GetInstanceID();
            }
        }
        InitializeTTT.shownCanvases = shownCanvases;
    }

    /// <summary>
    /// Shown: the object is active in the hierarchy and no Canvas on it or above it is switched off
    /// (Appearable closes a window by disabling its Canvas).
    /// </summary>
    public static bool IsShown(GameObject window)
    {
        if (!window.activeInHierarchy)
        {
            return false;
        }
        for (Transform current = window.transform; current != null; current = current.parent)
        {
            Canvas canvas = current.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return true;
    }
}
