// The "MainMenu" scene: the boot object (InitializeTTT with Telemetry, kept across scenes), the camera,
// the loading overlay, the MainMenuLoadController with its menu prefab and the cheats panel. The prefab holds
// MainMenu and the menu's panels and windows; the other parts fill the shop, rewards and leaderboard panels.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public const string MenuPrefab = "Prefabs/UI/MainMenu";
        public const string GameRulesPrefab = "Prefabs/UI/GameRules";

        static partial void RegisterMenu()
        {
            Resources.RegisterPrefab(GameRulesPrefab, () => Make("GameRules", null, typeof(Canvas), typeof(GameRules)));
            Resources.RegisterPrefab(MenuPrefab, BuildMenu);
            SceneManager.RegisterScene("MainMenu", () =>
            {
                // first: InitializeTTT loads the game (and Telemetry, awake before it, sends the app start) before the menu wakes
                Make("InitializeTTT", null, typeof(Telemetry), typeof(InitializeTTT));
                Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
                LoadingWindow loading = Window("LoadingWindow", null, true, typeof(LoadingWindow)).GetComponent<LoadingWindow>();
                loading.myCanvas = loading.GetComponent<Canvas>();
                loading.myCanvas.enabled = false;
                Make("MainMenuLoadController", null, typeof(MainMenuLoadController)).GetComponent<MainMenuLoadController>().MainMenuPrefab = Resources.Load<GameObject>(MenuPrefab);
                BuildCheats();
            });
        }

        static GameObject BuildMenu()
        {
            GameObject root = Make("MainMenu", null, typeof(Canvas), typeof(MainMenu), typeof(HeroHands));
            Transform t = root.transform;
            MainMenu menu = root.GetComponent<MainMenu>();

            TopPanelFillItself top = Make("TopPanel", t, typeof(TopPanelFillItself)).GetComponent<TopPanelFillItself>();
            top.moneyTextField = Make("Money", top.transform, typeof(Text)).GetComponent<Text>();
            top.moneyTextField.gameObject.tag = "topPanelMoney";
            top.bloodTextField = Make("Blood", top.transform, typeof(Text)).GetComponent<Text>();
            top.bloodTextField.gameObject.tag = "topPanelBlood";

            Thrower thrower = Make("Effects", t, typeof(Canvas), typeof(Thrower), typeof(TextThrower), typeof(Pulsation), typeof(SmoothMoveEffects),
                typeof(SmoothTransparencyChangeEffects), typeof(TextScroller)).GetComponent<Thrower>();
            // the flying texts read the render mode of this canvas; it is an overlay, not a window
            thrower.GetComponent<Canvas>().enabled = false;
            // the counters the tags topPanelMoney/topPanelBlood name: coins and blood fly to them
            thrower._targetCoin = top.moneyTextField.transform;
            thrower._targetBlood = top.bloodTextField.transform;

            Make("LoadInterior", t, typeof(LoadInterior));
            Make("Player", t, typeof(MainMenuPlayerControl));
            Make("PlayersAnimation", t, typeof(MainMenuPlayersAnimation));
            Make("DailyGifts", t, typeof(DailyGifts));
            menu.playButtonWindow = Make("PlayButton", t, typeof(OpenableWindow)).GetComponent<OpenableWindow>();
            // the play button slides in with the menu (StartOpenMenuEffects); the gift panel slides out while a gift waits
            menu.playButtonWindow.window = At(menu.playButtonWindow.transform, "Window", 0f, -1500f);
            menu.playButtonWindow.closedPosition = At(menu.playButtonWindow.transform, "ClosedPosition", 0f, -1500f);
            menu.playButtonWindow.openedPosition = At(menu.playButtonWindow.transform, "OpenedPosition", 0f, -600f);
            menu.giftPanel = At(t, "GiftPanel", -1000f, 0f).transform;
            menu.giftPanelClosedPosition = At(t, "GiftPanelClosed", -1000f, 0f).transform;
            menu.giftPanelPreOpenedPosition = At(t, "GiftPanelPreOpened", -700f, 0f).transform;
            menu.giftPanelOpenedPosition = At(t, "GiftPanelOpened", -400f, 0f).transform;
            menu.gameRules = Resources.Load<GameObject>(GameRulesPrefab);

            menu.PlayersButtons = new GameObject[3];
            for (int i = 0; i < menu.PlayersButtons.Length; i++)
                menu.PlayersButtons[i] = Make("PlayerButton" + i, t, typeof(Image), typeof(PlayerItem));

            menu.shopAppearable = MenuPanel("Shop", t, false);
            menu.challengesAppearable = MenuPanel("Challenges", t, false);
            menu.achievementsAppearable = MenuPanel("Achievements", t, false);
            menu.leaderboardAppearable = MenuPanel("Leaderboard", t, false);
            menu.settingsAppearable = MenuPanel("Settings", t, false);
            menu.infoAppearable = MenuPanel("Info", t, true, typeof(InfoWindow));
            UnityEventTools.AddPersistentListener(CloseButton(menu.settingsAppearable.gameObject), menu.settingsAppearable.Close);
            UnityEventTools.AddPersistentListener(CloseButton(menu.infoAppearable.gameObject), menu.infoAppearable.Close);

            menu.TipsG = Window("Tips", t, false);
            UnityEngine.Events.UnityEvent closeTips = CloseButton(menu.TipsG);
            UnityEventTools.AddBoolPersistentListener(closeTips, menu.TipsG.SetActive, false);
            UnityEventTools.AddPersistentListener(closeTips, menu.StartOpenMenuEffects);
            NickName nickName = Window("NickName", t, false, typeof(NickName)).GetComponent<NickName>();
            nickName.Tips = menu.TipsG;
            menu.NickNameWindow = nickName.gameObject;
            menu.StartTutorialWindow = Window("StartTutorialWindow", t, false, typeof(OpenableWindow), typeof(SkipTutorial));
            menu.giftWindow = Window("GiftWindow", t, false);
            Window("ExitGameWindow", t, false, typeof(ExitGameWindow));
            Make("ShareWindow", t, typeof(ShareWindow)).GetComponent<ShareWindow>().window = Window("Share", t, false);

            PopupOkWindow popup = Make("PopupOkWindow", t, typeof(OpenableWindow), typeof(PopupOkWindow)).GetComponent<PopupOkWindow>();
            popup.itsOpenable = popup.GetComponent<OpenableWindow>();
            popup.itsPanel = Window("PopupOk", popup.transform, false);
            popup.okButton = Make("Ok", popup.itsPanel.transform, typeof(Button)).GetComponent<Button>();

            BuildShop(menu.shopAppearable.gameObject);
            BuildLeaderboard(menu.leaderboardAppearable.gameObject);
            BuildRewards(root);
            return root;
        }

        /// <summary>A menu panel that Appearable shows and hides through its Canvas (hidden at first); MainMenu.MakeAllActive
        /// activates the inactive ones once MainMenu.Instance is set.</summary>
        static Appearable MenuPanel(string name, Transform parent, bool active, params System.Type[] more)
        {
            GameObject panel = Window(name, parent, active, more);
            panel.GetComponent<Canvas>().enabled = false;
            return panel.AddComponent<Appearable>();
        }

        /// <summary>The onClick of the window's new "Close" button, for the scene's calls.</summary>
        static UnityEngine.Events.UnityEvent CloseButton(GameObject window)
        {
            return Make("Close", window.transform, typeof(Button)).GetComponent<Button>().onClick;
        }

        /// <summary>A window: an object with a Canvas (so that the state lists it while it shows), active or not.</summary>
        static GameObject Window(string name, Transform parent, bool active, params System.Type[] components)
        {
            GameObject window = Make(name, parent, typeof(Canvas));
            foreach (System.Type component in components)
                window.AddComponent(component);
            window.SetActive(active);
            return window;
        }
    }

    /// <summary>The player's finger on the menu's hero buttons: clicks the button of the hero with that ID
    /// (MainMenu gives PlayersButtons[i] the i-th hero of JsonData/Players).</summary>
    public class HeroHands : MonoBehaviour
    {
        public void Choose(string hero)
        {
            int index = System.Array.FindIndex(MainMenu.Players.PlayersList, p => p.ID == hero);
            MainMenu.Instance.PlayersButtons[index].GetComponent<PlayerItem>().OnClick();
        }
    }
}
