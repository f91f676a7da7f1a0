// The leaderboard panel of the menu: the Leaderboard with its hero tabs, region and time drop-downs,
// the rows list and the player's own rows, and the row prefab it instantiates.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the Leaderboard under the panel, with its scroll list, the player's two rows, two
        /// drop-downs and three hero tabs.
        /// </summary>
        static partial void BuildLeaderboard(GameObject leaderboardPanel)
        {
            // The row prefab is built with no parent each time "Prefabs/UI/LeaderboardItem" is
            // loaded.
            Resources.RegisterPrefab("Prefabs/UI/LeaderboardItem", () => Make("LeaderboardItem", null, typeof(LeaderBoardItem)));
            GameObject board = Make("Leaderboard", leaderboardPanel.transform);
            Leaderboard leaderboard = board.AddComponent<Leaderboard>();
            GameObject scroll = Make("Scroll View", board.transform, typeof(ScrollRect));
            // contentPanel is two levels below the scroll view, at Scroll View/Viewport/Content.
            leaderboard.contentPanel = Make("Content", Make("Viewport", scroll.transform).transform).transform;
            Transform own = Make("PlayerRows", board.transform).transform;
            // Top1 and Top2, the player's own rows, sit under PlayerRows and outside the scrolled
            // content.
            leaderboard.Top = new[] { Make("Top1", own, typeof(LeaderBoardItem)), Make("Top2", own, typeof(LeaderBoardItem)) };
            leaderboard.locationDropDown = DropDownOf(board.transform, "Location", "World", "Country", "City");
            leaderboard.timeDropDown = DropDownOf(board.transform, "Time", "All time", "Month", "Week");
            TabsControl tabs = Make("HeroTabs", board.transform).AddComponent<TabsControl>();
            // Each hero tab has its own Canvas.
            tabs.tabs = new[] { Make("Climber", tabs.transform, typeof(Canvas)), Make("Ninja", tabs.transform, typeof(Canvas)), Make("Builder", tabs.transform, typeof(Canvas)) };
            leaderboard.tabsController = tabs;
            // The demo circle hangs on the panel itself, not on the board.
            Make("DemoCircle", leaderboardPanel.transform, typeof(LeaderboardDemoAfterFirstPlay));
        }

        /// <summary>
        /// Puts one button per option under a Template canvas. templateTexts[i] and
        /// templateArrows[i] both belong to options[i]; for "Location", index 0 is "World". An
        /// empty options list gives empty arrays and a template with no buttons.
        /// </summary>
        static DropDown DropDownOf(Transform parent, string name, params string[] options)
        {
            DropDown dropDown = Make(name, parent).AddComponent<DropDown>();
            dropDown.template = Make("Template", dropDown.transform, typeof(Canvas)).GetComponent<Canvas>();
            dropDown.templateTexts = new Text[options.Length];
            dropDown.templateArrows = new GameObject[options.Length];
            for (int i = 0; i < options.Length; i++)
            {
                GameObject option = Make(options[i], dropDown.template.transform, typeof(Button));
                // The label sits two levels below its button, at Inner/Label.
                dropDown.templateTexts[i] = Make("Label", Make("Inner", option.transform).transform, typeof(Text)).GetComponent<Text>();
                dropDown.templateTexts[i].text = options[i];
                dropDown.templateArrows[i] = Make("Arrow", option.transform);
            }
            return dropDown;
        }
    }
}
