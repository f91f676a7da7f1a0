// The stand-in for the scene and prefab files: each scene's builder creates the root objects and
// components that the scene holds, and the objects the scripts look up by tag or name that no
// script creates. Each part of the game registers its scenes and prefabs in its own file.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Scenes
    {
        public static void Register()
        {
            RegisterMenu();
            RegisterGame();
            RegisterTutorial();
        }

        static partial void RegisterMenu();

        static partial void RegisterGame();

        static partial void RegisterTutorial();

        /// <summary>Fills the shop panel of the menu (tabs, shop elements, popups).</summary>
        static partial void BuildShop(GameObject shopPanel);

        /// <summary>Fills the challenges, achievements, daily gift and level reward panels of the menu.</summary>
        static partial void BuildRewards(GameObject menu);

        /// <summary>Fills the leaderboard panel of the menu.</summary>
        static partial void BuildLeaderboard(GameObject leaderboardPanel);

        /// <summary>Adds the version label and the hidden cheats panel to the "MainMenu" scene.</summary>
        static partial void BuildCheats();

        /// <summary>A new object with the given components, under <paramref name="parent"/>.</summary>
        public static GameObject Make(string name, Transform parent, params System.Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>The windows that are open now: shown objects holding a Canvas.</summary>
        public static IEnumerable<string> OpenWindows()
        {
            return Engine.LiveObjects().Where(g => g.GetComponent<Canvas>() != null && ExtensionCloseable.IsShown(g)).Select(g => g.name);
        }
    }
}
