// The shop, as the player reaches it from the menu: buying items, slots and upgrades,
// buying and wearing swords, real-money products through the billing stand-in, and the free gifts.
using System.Linq;
using AppodealAds.Unity.Api;
using Example;
using ToTheTop;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : World
    {
        /// <summary>
        /// Product ID of the coin multiplier; only a completed payment raises MoneyMultiplier from
        /// 1 to 2.
        /// </summary>
        const string CoinX2 = "com.belvatra.climbordie.coinx2";

        static void OpenShop(int tab, int money = 0, int blood = 0)
        {
            // Each call boots afresh and then sets coins and blood, so the shop opens with exactly
            // these amounts; a second call in one test resets them again.
            Boot();
            GameConstants.Money = money;
            GameConstants.AlienBlood = blood;
            Driver.Press("MainMenu", "ShowShop");
            Driver.Press("TabsControl", "OpenTab", tab.ToString());
        }

        static void Click(string path)
        {
            Driver.Click(path);
        }

        static void Slide(int index)
        {
            // Moves the ShopHands slider to the index and runs five frames before the next click.
            Driver.Press("ShopHands", "Slide", index.ToString());
            Driver.Frames(5);
        }

        static bool Exists(string name)
        {
            return Engine.LiveObjects().Any(g => g.name == name);
        }

        [Fact]
        public void ASwordBoughtWithEnoughCoinsCostsItsPrice()
        {
            OpenShop(0, money: 1000);
            Assert.Contains("Items", Scenes.OpenWindows());
            int katana = GameConstants.Katana;
            Click("Sword/BuyButton");
            // The sword costs 300 coins, and its saved order count goes to 1.
            Assert.Equal(700, GameConstants.Money);
            Assert.Equal(katana + 1, GameConstants.Katana);
            Assert.Equal(1, SaveLoadData.LoadOrderCountData("Sword"));
        }

        [Fact]
        public void TooFewCoinsShowThePopupThatOffersTheInAppTab()
        {
            OpenShop(0, money: 299);
            int helmet = GameConstants.Helmet;
            // 299 coins are too few for the helmet: nothing is taken or given, and the popup opens
            // instead.
            Click("Helmet/BuyButton");
            Assert.Equal(299, GameConstants.Money);
            Assert.Equal(helmet, GameConstants.Helmet);
            Assert.Contains("PopupOk", Scenes.OpenWindows());
            // Its buy-more button switches the shop from the items tab to the in-app one.
            Click("PopupOkWindow/buyMoreButton");
            Driver.Frames(5);
            Assert.Contains("InApp", Scenes.OpenWindows());
            Assert.DoesNotContain("Items", Scenes.OpenWindows());
        }

        [Fact]
        public void SlotsBoughtInTheSliderPopupCostBloodAndStopAtTheLevelsLimit()
        {
            OpenShop(0, blood: 100);
            int slots = GameConstants.KatanaSlot;
            Click("IncreaseSwordSlot/BuyButton");
            // Index 3 goes past the level's limit, so Buy changes nothing; index 2 ends at 3
            // slots, 5 blood each, so starting from 1 slot costs 10 and leaves 90.
            Slide(3);
            Click("UpgradePopupWindow/Buy");
            Assert.Equal(slots, GameConstants.KatanaSlot);
            Slide(2);
            Click("UpgradePopupWindow/Buy");
            Assert.Equal(3, GameConstants.KatanaSlot);
            Assert.Equal(100 - 5 * (3 - slots), GameConstants.AlienBlood);
        }

        [Fact]
        public void AnUpgradeBuysTheChosenLevelsOnlyWhenThePlayersLevelOpensThem()
        {
            OpenShop(1, blood: 100);
            Click("IncreaseShieldTime/BuyButton");
            // The player's level does not open these levels yet, so Buy changes nothing.
            Slide(2);
            Click("UpgradePopupWindow/Buy");
            Assert.Equal(0, GameConstants.Shop.ShieldTime);

            // With lastLevel at 3 the same choice buys both levels for 10 and 25 blood, leaving
            // 65, and saves an order count of 2.
            GameConstants.lastLevel = 3;
            Click("UpgradePopupWindow/Cancel");
            Driver.Frames(5);
            Click("IncreaseShieldTime/BuyButton");
            Slide(2);
            Click("UpgradePopupWindow/Buy");
            Assert.Equal(2, GameConstants.Shop.ShieldTime);
            Assert.Equal(100 - 10 - 25, GameConstants.AlienBlood);
            Assert.Equal(2, SaveLoadData.LoadOrderCountData("IncreaseShieldTime"));
        }

        [Fact]
        public void AConfirmedItemIsBoughtOnlyOnYes()
        {
            OpenShop(0, money: 3000);
            // This item asks for confirmation first; only Yes buys it, for all 3000 coins.
            Click("LearnEnergySkill/BuyButton");
            Assert.False(GameConstants.isEnergyEnabled);
            Click("ConfirmationWindow/Yes");
            Assert.True(GameConstants.isEnergyEnabled);
            Assert.Equal(0, GameConstants.Money);
        }

        [Fact]
        public void ABoughtSwordIsWornAndOnlyTheWornSwordsSkillsCount()
        {
            OpenShop(2, money: 2500);
            GameConstants.Katana = 1;
            Click("Machete/BuyButton");
            Click("WearableConfirmationWindow/Action");
            // The machete costs 2000 coins, goes straight onto the left arm and adds its cat
            // multiplier skill.
            Assert.Equal(500, GameConstants.Money);
            Assert.Equal("Machete", GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id);
            Assert.Contains(GameConstants.WearbaleItems.activeSkills, s => s.Id == "itemskill.catsmultiplier");

            // Wearing the owned katana instead drops the machete's skill from the active ones.
            Click("Katana/WearButton");
            Click("WearableConfirmationWindow/Action");
            Assert.Equal("Katana", GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id);
            Assert.DoesNotContain(GameConstants.WearbaleItems.activeSkills, s => s.Id == "itemskill.catsmultiplier");
        }

        [Fact]
        public void ABloodPricedHelmetNeedsBloodNotCoins()
        {
            // The helmet costs 60 blood: at 59 it is refused with a popup despite plenty of coins,
            // and at 60 it takes all the blood, no coins, and is worn on the head.
            OpenShop(3, money: 100000, blood: 59);
            Click("RedBaron/BuyButton");
            Click("WearableConfirmationWindow/Action");
            Assert.Contains("PopupOk", Scenes.OpenWindows());
            Assert.DoesNotContain(GameConstants.WearbaleItems.BuyedItems, x => x.Id == "RedBaron");

            GameConstants.AlienBlood = 60;
            Click("RedBaron/BuyButton");
            Click("WearableConfirmationWindow/Action");
            Assert.Equal(0, GameConstants.AlienBlood);
            Assert.Equal(100000, GameConstants.Money);
            Assert.Equal("RedBaron", GameConstants.WearbaleItems.PuttedOnItems["head"].Id);
        }

        [Fact]
        public void ARealMoneyProductStaysUnboughtUntilTheStoreReportsThePayment()
        {
            OpenShop(4);
            // Counts purchase calls made so far so the check below sees only this click's.
            int asked = UnityPurchasing.Calls.Count(c => c == "InitiatePurchase " + CoinX2);
            Click(CoinX2 + "/BuyButton");
            Driver.Frames(10);
            Assert.Equal(asked + 1, UnityPurchasing.Calls.Count(c => c == "InitiatePurchase " + CoinX2));
            Assert.Equal(1, GameConstants.Shop.MoneyMultiplier);

            // Only the reported payment sets the multiplier; after it the button starts no new
            // purchase, and reloading the saved data shows 2 was stored.
            UnityPurchasing.CompletePurchase(CoinX2);
            Driver.Frames(5);
            Click(CoinX2 + "/BuyButton");
            Assert.Equal(asked + 1, UnityPurchasing.Calls.Count(c => c == "InitiatePurchase " + CoinX2));
            PlayerPrefs.Reload();
            SaveLoadData.LoadData();
            Assert.Equal(2, GameConstants.Shop.MoneyMultiplier);
        }

        [Fact]
        public void OwnedProductsAreNotOfferedAgainButCoinPacksAre()
        {
            OpenShop(4);
            UnityPurchasing.CompletePurchase("com.belvatra.climbordie.alienbloodx2");
            UnityPurchasing.CompletePurchase("com.belvatra.climbordie.removeads");
            UnityPurchasing.CompletePurchase("com.belvatra.climbordie.coins");
            // The coin pack is bought twice and pays 10000 each time.
            UnityPurchasing.CompletePurchase("com.belvatra.climbordie.coins");
            Driver.Frames(5);
            Assert.Equal(2, GameConstants.Shop.AlienBloodMultiplier);
            Assert.True(GameConstants.Shop.RemoveAds);
            Assert.Equal(20000, GameConstants.Money);
            ShopElementRealMoney[] elements = Engine.LiveObjects().Select(g => g.GetComponent<ShopElementRealMoney>()).Where(e => e != null).ToArray();
            // Two buttons stay usable and the two one-time products bought above do not; the order
            // is the order LiveObjects lists the elements in.
            Assert.Equal(new[] { true, true, false, false }, elements.Select(e => e.buyButton.interactable));
        }

        [Fact]
        public void TheAdGiftNeedsAnAdAndTheReviewGiftIsGivenOnce()
        {
            OpenShop(5);
            // Without a loaded rewarded video the ad gift is not shown.
            Assert.False(Exists("GiftForAds"));
            Click("GiftForReview/BuyButton");
            Driver.Frames(40);
            // The review gift gives 5000 coins and 10 blood, then disappears and stays gone when
            // the shop is opened again.
            Assert.Equal(5000, GameConstants.Money);
            Assert.Equal(10, GameConstants.AlienBlood);
            Driver.Frames(200);
            Assert.False(Exists("GiftForReview"));

            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            // OpenShop sets coins back to 0, so the 5000 below come from the ad gift alone.
            OpenShop(5);
            Assert.False(Exists("GiftForReview"));
            Click("GiftForAds/BuyButton");
            Driver.Frames(40);
            Assert.Equal(5000, GameConstants.Money);
            Assert.NotEqual("1", SPlayerPrefs.GetString("GameConstants.LastShopGiftTime", "1"));
        }
    }
}
