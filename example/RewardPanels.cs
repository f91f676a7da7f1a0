// The menu's reward panels, as the menu prefab holds them: the content of the menu's challenges panel
// (three task panels, the level bar) and achievements panel (list, spending popup, the prefabs
// "Prefabs/UI/Achievement1" and "Prefabs/UI/Achievement3"), the daily gift window's content and its gift
// box, and the level reward popup.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void BuildRewards(GameObject menu)
        {
            MainMenu mainMenu = menu.GetComponent<MainMenu>();
            Resources.RegisterPrefab("Prefabs/UI/Achievement1", () => AchievementRow(1));
            Resources.RegisterPrefab("Prefabs/UI/Achievement3", () => AchievementRow(3));
            BuildChallenges(menu, mainMenu.challengesAppearable.gameObject);
            BuildAchievements(menu, mainMenu.achievementsAppearable.gameObject);
            BuildGift(menu, mainMenu.giftWindow);
            BuildLevelReward(menu);
        }

        /// <summary>A button's label under its button under its row: the scripts switch buttons by label.parent.parent.
        /// A tap on the button runs <paramref name="call"/>.</summary>
        static Text ButtonLabel(Transform parent, string name, UnityAction call)
        {
            GameObject row = Make(name + "Row", parent);
            GameObject button = Make(name, row.transform, typeof(Image), typeof(Button));
            UnityEventTools.AddPersistentListener(button.GetComponent<Button>().onClick, call);
            return Make(name + "Text", button.transform, typeof(Text)).GetComponent<Text>();
        }

        static T Child<T>(Transform parent, string name) where T : Component
        {
            return Make(name, parent, typeof(T)).GetComponent<T>();
        }

        static GameObject At(Transform parent, string name, float x, float y)
        {
            GameObject go = Make(name, parent);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        static void BuildChallenges(GameObject menu, GameObject panel)
        {
            Challenge challenge = Make("Challenge", panel.transform, typeof(Challenge)).GetComponent<Challenge>();
            Transform root = challenge.transform;
            challenge.panelOpenPositions = new GameObject[3];
            challenge.panelClosedPosition = new GameObject[3];
            challenge.panelWindows = new GameObject[3];
            challenge.panels = new GameObject[3];
            challenge.dusts = new ParticleSystem[3];
            challenge.checks = new Image[3];
            challenge.availableStubs = new GameObject[3];
            challenge.texts = new Text[3];
            challenge.xps = new Text[3];
            challenge.tasksBar = new Slider[3];
            challenge.tasksProgress = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                float y = 300f - 250f * i;
                challenge.panelOpenPositions[i] = At(root, "OpenPosition" + i, 0f, y);
                challenge.panelClosedPosition[i] = At(root, "ClosedPosition" + i, -1000f, y);
                GameObject window = At(root, "TaskWindow" + i, -1000f, y);
                challenge.panelWindows[i] = window;
                GameObject task = Make("Task" + i, window.transform, typeof(Canvas));
                challenge.panels[i] = task;
                challenge.dusts[i] = Child<ParticleSystem>(task.transform, "Dust");
                challenge.checks[i] = Child<Image>(task.transform, "Check");
                Make("CheckMark", challenge.checks[i].transform, typeof(CheckMarkAnimation));
                challenge.availableStubs[i] = Make("Stub", task.transform);
                challenge.texts[i] = Child<Text>(task.transform, "Text");
                GameObject reward = Make("Reward", task.transform);
                challenge.xps[i] = Child<Text>(reward.transform, "Xp");
                Make("Cheat", reward.transform, typeof(ChallengeCheatsItem));
                challenge.tasksBar[i] = Child<Slider>(task.transform, "Bar");
                challenge.tasksProgress[i] = Child<Text>(task.transform, "Progress");
                // Challenge shows the task panels when the window first opens (and its cheat buttons wake then)
                task.SetActive(false);
            }
            if (menu.GetComponentInChildren<ActionOnContact>(true) == null)
            {
                // the task panels report their arrival (Challenge.StartBeginSceneAnim) through it
                challenge.gameObject.AddComponent<ActionOnContact>();
            }
            Make("LevelBar", panel.transform, typeof(LevelBarControl));
            Make("ChallengeButton", menu.transform, typeof(ChallengeButton));
        }

        static void BuildAchievements(GameObject menu, GameObject panel)
        {
            // Achievements watches the Canvas of its parent, the panel
            Make("Achievements", panel.transform, typeof(Achievements), typeof(UnreadableTextController));
            AchievementPopupWindow popup = Make("AchievementPopup", panel.transform, typeof(Canvas), typeof(AchievementPopupWindow)).GetComponent<AchievementPopupWindow>();
            popup.popupWindowOpenedPosition = At(popup.transform, "OpenedPosition", 0f, 0f);
            popup.popupWindowClosedPosition = At(popup.transform, "ClosedPosition", 0f, -1500f);
            popup.popupWindow = At(popup.transform, "Window", 0f, -1500f);
            Make("AchievementsButton", menu.transform, typeof(AchievementsButton));
        }

        /// <summary>A row of the achievements list, with one or three tiers.</summary>
        static GameObject AchievementRow(int tiers)
        {
            GameObject row = new GameObject("Achievement" + tiers, typeof(Achievement));
            Achievement achievement = row.GetComponent<Achievement>();
            achievement.spentOnMoney = new Image[tiers];
            achievement.spentOnStar = new Image[tiers];
            achievement.spentOnSword = new Image[tiers];
            achievement.spentOnHelmet = new Image[tiers];
            for (int i = 0; i < tiers; i++)
            {
                achievement.spentOnMoney[i] = Child<Image>(row.transform, "Money" + i);
                achievement.spentOnStar[i] = Child<Image>(row.transform, "Star" + i);
                achievement.spentOnSword[i] = Child<Image>(row.transform, "Sword" + i);
                achievement.spentOnHelmet[i] = Child<Image>(row.transform, "Helmet" + i);
            }
            return row;
        }

        /// <summary>The gift window's content (the window is the menu's, inactive) and the menu's gift box that opens it.</summary>
        static void BuildGift(GameObject menu, GameObject window)
        {
            GiftContaintsWindow gift = window.AddComponent<GiftContaintsWindow>();
            gift.giftPanelOpenedPosition = At(window.transform, "OpenedPosition", 0f, 0f);
            gift.giftPanelClosedPosition = At(window.transform, "ClosedPosition", 0f, 1500f);
            gift.giftPanel = At(window.transform, "Panel", 0f, 1500f);
            Transform panel = gift.giftPanel.transform;
            gift.text = Child<Text>(panel, "Coins");
            gift.blood = Child<GiftContaintsElement>(panel, "Blood");
            gift.katana = Child<GiftContaintsElement>(panel, "Katana");
            gift.energy = Child<GiftContaintsElement>(panel, "Energy");
            gift.hemlet = Child<GiftContaintsElement>(panel, "Helmet");
            gift.buttonGetText = ButtonLabel(panel, "Get", gift.GetGift);
            gift.buttonGet2Text = ButtonLabel(panel, "GetDouble", gift.GetDoubleGift);
            gift.buttonGet2 = gift.buttonGet2Text.transform.parent.GetComponent<Button>();
            gift.buttonOkText = ButtonLabel(panel, "Ok", gift.GetDoubleOk);
            gift.giftBox = Make("GiftBox", menu.transform, typeof(Image), typeof(Button), typeof(GiftBoxPulsation), typeof(GiftBoxHands));
            UnityEventTools.AddPersistentListener(gift.giftBox.GetComponent<Button>().onClick, gift.giftBox.GetComponent<GiftBoxHands>().Open);
        }

        static void BuildLevelReward(GameObject menu)
        {
            NewLevelRewardWindow reward = Make("LevelReward", menu.transform, typeof(NewLevelRewardWindow)).GetComponent<NewLevelRewardWindow>();
            reward.rewardWindowOpenedPosition = At(reward.transform, "OpenedPosition", 0f, 0f);
            reward.rewardWindowClosedPosition = At(reward.transform, "ClosedPosition", 0f, -1500f);
            reward.popupWindow = At(reward.transform, "LevelRewardPopup", 0f, -1500f);
            reward.popupWindow.AddComponent<Canvas>();
            reward.popupWindow.SetActive(false);
            Transform popup = reward.popupWindow.transform;
            reward.popupMoney = Child<Text>(Make("MoneyIcon", popup).transform, "Money");
            reward.popupAlienBlood = Child<Text>(Make("BloodIcon", popup).transform, "Blood");
            reward.buttonGetText = ButtonLabel(popup, "Get", reward.GetReward);
            reward.buttonGet2Text = ButtonLabel(popup, "GetDouble", reward.GetDoubleReward);
            // shown after a doubled reward: it takes the doubled reward
            reward.buttonOkText = ButtonLabel(popup, "Ok", reward.GetReward);
        }
    }

    /// <summary>The call of the menu's gift box button: it opens the gift window. The box is in reach while the gift
    /// panel is out where MainMenu puts it while a gift waits, and its button is on (GiftContaintsWindow switches it off
    /// once the gift is taken; a tap then misses it, and so does a direct call).</summary>
    public class GiftBoxHands : MonoBehaviour
    {
        public void Open()
        {
            if (Vector3.Distance(MainMenu.Instance.giftPanel.position, MainMenu.Instance.giftPanelOpenedPosition.position) < 1f && GetComponent<Button>().enabled)
            {
                MainMenu.Instance.giftWindow.SetActive(true);
            }
        }
    }
}
