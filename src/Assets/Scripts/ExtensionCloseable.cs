using UnityEngine;

public static class ExtensionCloseable
{
    /// <summary>
    /// A closeable window reacts (to Escape) only while it is shown: its object is active in the hierarchy
    /// and no Canvas on it or above it is switched off (Appearable closes a window by disabling its Canvas).
    /// </summary>
    public static bool AmIActive(this GameObject window)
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
