// The shop panel of the menu: the ShopController with its TabsControl and six tabs (Items, Skills,
// Swords, Helmets, InApp, Gifts), a shop element per shop item of each tab, the upgrade popup with
// its HandleSlider and the two confirmation windows. ShopHands drags the upgrade slider; the shop's
// buttons (wired in code, with no public handler to press) are tapped with the start's "click".
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static readonly string[] ItemsTab = { "LearnEnergySkill", "Sword", "Helmet", "Energy", "IncreaseSwordSlot", "IncreaseHelmetSlot", "IncreaseEnergySlot" };
        static readonly string[] SkillsTab = { "IncreaseShieldTime", "IncreaseEnergydTime", "BonusMoneyMuliplier", "IncreaseMedalPoints", "IncreaseMeatgrinderTime", "TraderCoefficient" };

        /// <summary>How many katana, helmet or energy slots each range of levels opens: ShopElement's inspector values,
        /// as the scene would hold them.</summary>
        static JsonClasses.SlotsByLevel[] Slots()
        {
            return new[]
            {
                new JsonClasses.SlotsByLevel { count = 3, min_level = 1, max_level = 4 },
                new JsonClasses.SlotsByLevel { count = 5, min_level = 5, max_level = 9 },
                new JsonClasses.SlotsByLevel { count = 8, min_level = 10, max_level = 1000 }
            };
        }

        static partial void BuildShop(GameObject shopPanel)
        {
            JsonClasses.ShopItem[] items = JsonUtility.FromJson<JsonClasses.ShopItems>(Resources.Load<TextAsset>("JsonData/ShopItems").text).shopItemsList;
            JsonClasses.WearableItem[] wearables = JsonUtility.FromJson<JsonClasses.WearableItems>(Resources.Load<TextAsset>("JsonData/WearableItems").text).wearableItems;

            GameObject shop = Make("Shop", shopPanel.transform, typeof(ShopController), typeof(ShopHands));
            TabsControl tabsControl = shop.AddComponent<TabsControl>();
            string[] tabNames = { "Items", "Skills", "Swords", "Helmets", "InApp", "Gifts" };
            tabsControl.tabs = tabNames.Select(n => Make(n, shop.transform, typeof(Canvas))).ToArray();
            tabsControl.redCircles = new[] { Make("RedCircle", tabsControl.tabs[0].transform), Make("RedCircle", tabsControl.tabs[1].transform) };
            Transform[] tabs = tabsControl.tabs.Select(t => t.transform).ToArray();

            foreach (JsonClasses.ShopItem item in items)
            {
                string slot = wearables.FirstOrDefault(w => w.id == item.ID)?.slotName;
                if (ItemsTab.Contains(item.ID))
                    Element<ShopElement>(tabs[0], item);
                else if (SkillsTab.Contains(item.ID))
                    Element<ShopElement>(tabs[1], item);
                else if (slot != null)
                    Wearable(tabs[slot == "leftarm" ? 2 : 3], item);
                else if (item.Buy_Type == JsonClasses.ShopItem.BUY_TYPE.Money)
                    Element<ShopElementRealMoney>(tabs[4], item);
                else
                    Element<ShopElementAction>(tabs[5], item);
            }

            ShopPopupUpgradeWindow upgrade = Make("UpgradePopup", shopPanel.transform).AddComponent<ShopPopupUpgradeWindow>();
            upgrade.itsOpenable = Openable(upgrade.gameObject);
            upgrade.itsSlider = Make("Slider", upgrade.itsOpenable.window.transform).AddComponent<HandleSlider>();
            upgrade.buyButton = Make("Buy", upgrade.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            upgrade.cancelButton = Make("Cancel", upgrade.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();

            ConfirmationWindow confirmation = Make("Confirmation", shopPanel.transform).AddComponent<ConfirmationWindow>();
            confirmation.itsOpenable = Openable(confirmation.gameObject);
            confirmation.yesButton = Make("Yes", confirmation.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            confirmation.noButton = Make("No", confirmation.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();

            WearableConfirmationWindow wearable = Make("WearableConfirmation", shopPanel.transform).AddComponent<WearableConfirmationWindow>();
            wearable.itsOpenable = Openable(wearable.gameObject);
            wearable.actionButton = Make("Action", wearable.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            wearable.cancelButton = Make("Cancel", wearable.itsOpenable.window.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        /// <summary>A shop element for the item, with its own buy button and progress slider.</summary>
        static T Element<T>(Transform tab, JsonClasses.ShopItem item) where T : ShopElement
        {
            T element = Make(item.ID, tab).AddComponent<T>();
            element.id = item.ID;
            element.itsItem = item;
            element.slotsForLevel = Slots();
            element.buyButton = Make("BuyButton", element.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            element.progressSlider = Make("Slider", element.transform).AddComponent<HandleSlider>();
            return element;
        }

        /// <summary>A sword or helmet: a buy button shown until bought, then a wear button with its label.</summary>
        static void Wearable(Transform tab, JsonClasses.ShopItem item)
        {
            ShopElementWearable element = Element<ShopElementWearable>(tab, item);
            element.itsBuyButton = element.buyButton.gameObject;
            element.itsWearButton = Make("WearButton", element.transform, typeof(Image), typeof(Button));
            element.itsWearButtonButton = element.itsWearButton.GetComponent<Button>();
            element.selectedText = Make("Text", Make("Label", element.itsWearButton.transform).transform, typeof(Text)).GetComponent<Text>();
        }

        /// <summary>An OpenableWindow on <paramref name="owner"/> whose window (hidden until opened) is a child.</summary>
        static OpenableWindow Openable(GameObject owner)
        {
            OpenableWindow openable = owner.AddComponent<OpenableWindow>();
            openable.window = Make(owner.name + "Window", owner.transform, typeof(Canvas));
            openable.window.SetActive(false);
            openable.background = Make("Background", owner.transform, typeof(Image)).GetComponent<Image>();
            return openable;
        }
    }

    /// <summary>The player's finger on the shop's upgrade slider.</summary>
    public class ShopHands : MonoBehaviour
    {
        /// <summary>Drags the handle of the upgrade popup's slider to the item at <paramref name="index"/>.</summary>
        public void Slide(int index)
        {
            ShopPopupUpgradeWindow.Instance.itsSlider.value = index;
        }
    }
}
