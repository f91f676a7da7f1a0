// The hidden cheats panel of the menu: ten taps on the version label (ShowCheats) open it; its rows
// (the "Prefabs/UI/CheatItem" prefab) hold the values typed in.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void BuildCheats(GameObject menu)
        {
            Resources.RegisterPrefab("Prefabs/UI/CheatItem", () =>
            {
                CheatItem row = Make("CheatItem", null).AddComponent<CheatItem>();
                row.description = Make("Description", row.transform, typeof(Text)).GetComponent<Text>();
                row.Count = Make("Count", row.transform, typeof(InputField)).GetComponent<InputField>();
                return row.gameObject;
            });
            GameObject panel = Make("CheatsPanel", menu.transform, typeof(Canvas));
            Cheats cheats = panel.AddComponent<Cheats>();
            cheats.content = Make("Content", Make("Scroll", panel.transform).transform).transform;
            panel.SetActive(false);
            ShowCheats show = menu.GetComponentInChildren<ShowCheats>(true) ?? Make("Version", menu.transform, typeof(Text)).AddComponent<ShowCheats>();
            show.OpenHided = new[] { panel };
        }
    }
}
