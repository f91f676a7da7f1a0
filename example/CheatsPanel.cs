// The hidden cheats panel of the "MainMenu" scene (not of the kept menu: loading another scene destroys it,
// and its rows apply the values typed in once): ten taps on the version label (ShowCheats) open it; its rows
// are the "Prefabs/UI/CheatItem" prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void BuildCheats()
        {
            Resources.RegisterPrefab("Prefabs/UI/CheatItem", () =>
            {
                CheatItem row = Make("CheatItem", null).AddComponent<CheatItem>();
                row.description = Make("Description", row.transform, typeof(Text)).GetComponent<Text>();
                row.Count = Make("Count", row.transform, typeof(InputField)).GetComponent<InputField>();
                return row.gameObject;
            });
            GameObject panel = Make("CheatsPanel", null, typeof(Canvas));
            Cheats cheats = panel.AddComponent<Cheats>();
            cheats.content = Make("Content", Make("Scroll", panel.transform).transform).transform;
            panel.SetActive(false);
            GameObject version = Make("Version", null, typeof(Text), typeof(ShowCheats));
            version.GetComponent<Text>().text = Application.version;
            version.GetComponent<ShowCheats>().OpenHided = new[] { panel };
        }
    }
}
