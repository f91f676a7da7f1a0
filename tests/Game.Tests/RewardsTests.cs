// The daily gift, XP levels and the level reward, challenges and achievements, as the player
// reaches them from the menu, then the rules they rest on.
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using Example;
using ToTheTop;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RewardsTests : World
    {
        /// <summary>A challenges file as an earlier start left it: these challenges active, the first <paramref name="done"/> of them finished.</summary>
        static void SaveChallenges(int done, params int[] active)
        {
            // Starts from the bundled challenge list so each challenge keeps its own data, and
            // overwrites only the three state fields. Example: SaveChallenges(1, 18, 1, 5) makes
            // 18 active and finished with Collected at its Quantity, 1 and 5 active with nothing
            // collected, and every other challenge inactive.
            JsonClasses.Challenges all = JsonUtility.FromJson<JsonClasses.Challenges>(Resources.Load<TextAsset>("JsonData/Challenges").text);
            foreach (JsonClasses.Challenge c in all.challengeList)
            {
                int index = System.Array.IndexOf(active, c.ID);
                c.Active = index >= 0;
                c.Completed = index >= 0 && index < done;
                c.Collected = c.Completed ? c.Quantity : 0;
            }
            // Encrypted with SPlayerPrefs and written to the path from GetChallengePath, the file
            // SavedActiveIds decrypts and reads.
            File.WriteAllText(ChallengeUtils.GetChallengePath(), SPlayerPrefs.encrypt(JsonUtility.ToJson(all)));
        }

        static int[] ActiveIds()
        {
            // Sorted so sets of IDs compare by content, whatever order the game keeps its active
            // list in.
            return GameConstants.Challenges.ActiveChallenges.Select(c => c.ID).OrderBy(id => id).ToArray();
        }

        static int[] SavedActiveIds()
        {
            try
            {
                string json = SPlayerPrefs.decrypt(File.ReadAllText(ChallengeUtils.GetChallengePath()));
                // Any read or parse failure gives an empty array, which never equals a set of
                // three IDs, so a caller polling for the saved set simply tries again.
                return JsonUtility.FromJson<JsonClasses.Challenges>(json).challengeList.Where(c => c.Active).Select(c => c.ID).OrderBy(id => id).ToArray();
            }
            catch (System.Exception)
            {
                // not written yet, or half written
                return new int[0];
            }
        }

        static bool IsOpen(string window)
        {
            return Scenes.OpenWindows().Contains(window);
        }

        [Fact]
        public void TheDailyGiftIsGivenOnceADayAndItsDoubleNeedsAnAd()
        {
            BootWithSave();
            Driver.Run("click Tips/Close");
            Driver.Frames(100);
            Driver.Click("GiftBox");
            Driver.Frames(200);
            Assert.Equal("1 000", MainMenu.Instance.giftWindow.GetComponent<GiftContaintsWindow>().text.text);
            Driver.Click("GetRow/Get");
            Assert.Equal(1000, GameConstants.Money);
            // 1440 is 24 * 60, the unit DecreaseLastGiftTime is moved back by below; 1439 allows a
            // minute to tick over between the click and this check.
            Assert.InRange(SaveLoadData.GetDayGift(), 1439, 1440);
            Driver.Frames(200);
            Assert.False(IsOpen("GiftWindow"));

            // Driver calls return what happened as text: on the same day the box is not shown and
            // the window is not open, so the coins stay at 1000.
            Assert.Equal("no shown button GiftBox", Driver.Click("GiftBox"));
            Assert.Equal("no active GiftContaintsWindow", Driver.Press("GiftContaintsWindow", "GetGift"));
            Assert.Equal(1000, GameConstants.Money);

            // Moving the last gift time back a whole day and saving before the reboot makes the
            // gift due again.
            SaveLoadData.DecreaseLastGiftTime(24 * 60);
            PlayerPrefs.Save();
            Boot();
            Driver.Run("click Tips/Close");
            Driver.Frames(100);
            Driver.Click("GiftBox");
            Driver.Frames(200);
            Driver.Click("GetDoubleRow/GetDouble");
            Driver.Frames(100);
            // Asking for the double only starts an ad, so no coins are added yet.
            Assert.Equal(1000, GameConstants.Money);
            // the player closes the video before its end: the double can be asked again
            Appodeal.ClosedEarly = true;
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            Driver.Frames(100);
            Appodeal.ClosedEarly = false;
            // The reply "clicked" shows the double is still offered after the early close.
            Assert.Equal("clicked GetDoubleRow/GetDouble", Driver.Click("GetDoubleRow/GetDouble"));
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            Driver.Frames(100);
            Driver.Click("OkRow/Ok");
            // The first day's 1000 plus the second day's gift of 2000, doubled.
            Assert.Equal(1000 + 2 * 2000, GameConstants.Money);
        }

        [Fact]
        public void ALevelUpOpensTheLevelRewardWhoseGetAddsItsAmounts()
        {
            // Challenge 18 is saved finished but unclaimed; the sword test below shows it is worth
            // 300 XP, so opening the challenges takes 2900 to 3200, past the 3000 that level 1
            // needs, and the level reward opens.
            SaveChallenges(1, 18, 1, 5);
            BootWithSave(("GameConstants.Experience", 2900));
            Driver.Press("MainMenu", "ShowChallenge");
            Driver.Frames(400);
            Assert.Equal(2, GameConstants.Level);
            Assert.True(IsOpen("LevelRewardPopup"));
            Assert.Equal("1 000", NewLevelRewardWindow.Instance.popupMoney.text);
            Assert.Equal("1", NewLevelRewardWindow.Instance.popupAlienBlood.text);

            Driver.Click("LevelRewardPopup/GetRow/Get");
            Assert.Equal(1000, GameConstants.Money);
            Assert.Equal(1, GameConstants.AlienBlood);
            Driver.Frames(100);
            Assert.False(IsOpen("LevelRewardPopup"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABoughtSwordFinishesItsChallengeWhoseXpIsAddedAndWhichANewOneReplacesForGood()
        {
            // No challenge is finished yet; buying the sword for 300 coins is what finishes
            // challenge 18.
            SaveChallenges(0, 18, 1, 5);
            BootWithSave(("Money", 300));
            Driver.Press("MainMenu", "ShowShop");
            Driver.Press("TabsControl", "OpenTab", "0");
            Driver.Click("Sword/BuyButton");
            Assert.True(GameConstants.Challenges.ActiveChallenges.Single(c => c.ID == 18).Completed);

            Driver.Press("MainMenu", "ShowChallenge");
            Driver.Frames(400);
            // The XP is taken when the challenges window opens, and 18 gives way to another ID
            // while three stay active.
            Assert.Equal(300, GameConstants.Experience);
            int[] active = ActiveIds();
            Assert.Equal(3, active.Length);
            Assert.DoesNotContain(18, active);

            Assert.Empty(Engine.Errors);

            // the challenges file is written off the main thread: the restart comes once it is
            System.DateTime deadline = System.DateTime.Now.AddSeconds(10);
            // Boot reads the challenges file, so the reboot waits until the saved active set
            // equals the live one or ten seconds pass.
            while (!SavedActiveIds().SequenceEqual(active) && System.DateTime.Now < deadline)
            {
                Driver.Frames(5);
                System.Threading.Thread.Sleep(5);
            }
            Boot();
            Assert.Equal(active, ActiveIds());
            Assert.Equal(300, GameConstants.Experience);
        }

        [Fact]
        public void CutsOpenAnAchievementTierWhosePointBuysAMoneyBonusKeptAcrossARestart()
        {
            BootWithSave(("Tutorial.isComplete", 1));
            // Ten cut cats open one achievement tier, which the menu button shows as a count of 1.
            CalculateAchievements.Calculate("Cat", 10);
            Driver.Frames(50);
            Assert.Equal("1", Engine.LiveObjects().Single(g => g.name == "AchievementsButton").GetComponent<AchievementsButton>().AchievementsRBCount.text);

            Driver.Press("MainMenu", "ShowAchievements");
            Driver.Frames(100);
            Assert.True(IsOpen("AchievementPopup"));
            // MoneyClick spends the tier's point on the coin bonus: Money_Mult becomes 1.1 and no
            // tier is left open.
            Driver.Press("AchievementPopupWindow", "MoneyClick");
            Driver.Press("AchievementPopupWindow", "CloseButtonClick");
            Driver.Frames(100);
            Assert.Equal(1.1f, GameConstants.AchievementSkills.Money_Mult, 3);
            Assert.Equal(0, CalculateAchievements.GetActiveAchievementCount());
            Assert.Empty(Engine.Errors);

            Boot();
            Assert.Equal(1.1f, GameConstants.AchievementSkills.Money_Mult, 3);
            // The kept bonus applies to the gift: 1000 times 1.1 is 1100.
            Assert.Equal(1100, Gift.SoloveIncomeFromGift());
            JsonClasses.AchievementParams cat = CalculateAchievements.GetAchievements().achievementsList.Single(a => a.ID == "Cat");
            Assert.Equal(10, cat.Quantity);
            Assert.True(cat.Params[0].Finished);
        }

        [Theory]
        [InlineData(2999, 1, 2999)]
        [InlineData(3000, 2, 0)]
        public void LevelNNeedsNPlusTwoThousandXp(int xp, int level, int left)
        {
            // 2999 XP stays at level 1 with all 2999 as remainder; 3000 reaches level 2 with
            // nothing left, so leaving level 1 takes exactly 3000.
            ChallengeUtils.GetLevelForExp(xp, out int reached, out int rest);
            Assert.Equal(level, reached);
            Assert.Equal(left, rest);
        }

        [Fact]
        public void TheLevelRewardGrowsWithTheLevelAndTheShopMultipliersAndAddsUpUntilTaken()
        {
            Boot();
            GameConstants.Shop.MoneyMultiplier = 2;
            GameConstants.Shop.AlienBloodMultiplier = 3;
            // Level 3's reward: (1000 + 2 * 1500) * 2 = 8000 coins and (1 + 2) * 3 = 9 blood.
            Reward reward = NewLevelRewardWindow.RewardWillBe(3);
            Assert.Equal((1000 + 2 * 1500) * 2, reward.MoneyCount);
            Assert.Equal((1 + 2) * 3, reward.BloodCount);

            // 3000 XP is level 2; 7000 is level 3, since level 2 needs a further 4000. The second
            // call adds to the reward still waiting instead of replacing it.
            GameConstants.Experience = 3000;
            NewLevelRewardWindow.Instance.GenerateNextReward();
            GameConstants.Experience = 7000;
            reward = NewLevelRewardWindow.Instance.GenerateNextReward();
            Assert.Equal(1000 * 2 + 2500 * 2, reward.MoneyCount);
            Assert.Equal(1 * 3 + 2 * 3, reward.BloodCount);
            // Two Doublize calls leave 14000 in the saved reward, twice 7000 rather than four
            // times.
            reward.Doublize();
            reward.Doublize();
            Assert.Equal(14000, SaveLoadData.LoadNewLevelReward().MoneyCount);
        }

        [Fact]
        public void TheGiftsCoinsFollowTheDayMoneyAndMultipliersItsItemsTheLevelAndHalfTheFreeSlots()
        {
            // 2000 * 1.1 * 2 * 2 = 8800.
            Assert.Equal(8800, Gift.SoloveIncomeFromGift(2000, 1.1f, 2, 2));

            Boot();
            GameConstants.Experience = 3000;
            GameConstants.Shop.AlienBloodMultiplier = 2;
            GameConstants.isKatanaEnabled = GameConstants.isHelmetEnabled = GameConstants.isEnergyEnabled = true;
            GameConstants.KatanaSlot = 5;
            GameConstants.Katana = 0;
            GameConstants.HelmetSlot = 4;
            GameConstants.Helmet = 1;
            GameConstants.EnergySlot = GameConstants.Energy = 1;
            Gift gift = new Gift(1000, 100, 100);
            // Blood is level 2 times the blood multiplier 2; items come to half the free slots,
            // rounded up: katanas 5 - 0 gives 3, helmets 4 - 1 gives 2, energy 1 - 1 gives 0.
            Assert.Equal(2 * 2, gift.BloodsCount);
            Assert.Equal(3, gift.KatanasCount);
            Assert.Equal(2, gift.HemletsCount);
            Assert.Equal(0, gift.EnergyCount);
        }

        [Fact]
        public void AChallengeCountsOnlyItsOwnActionInItsPlaceAndIsReplacedByOneOfAFreeGroup()
        {
            SaveChallenges(0, 1, 5, 8);
            BootWithSave(("Tutorial.isComplete", 1));
            JsonClasses.Challenge floors = GameConstants.Challenges.ActiveChallenges.Single(c => c.ID == 1);
            JsonClasses.Challenge cats = GameConstants.Challenges.ActiveChallenges.Single(c => c.ID == 8);
            // With these two flags the 40 floors are not counted; the same call without them below
            // completes the challenge.
            ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Floor", 40, true, false);
            Assert.Equal(0, floors.Collected);
            // Cutting another target leaves the cats challenge untouched; 4 cats count but fall
            // short.
            ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Cut, "Man", 5);
            ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Cut, "Cat", 4);
            Assert.Equal(4, cats.Collected);
            Assert.False(cats.Completed);
            // While the tutorial is unfinished no action counts.
            GameConstants.Tutorial.isComplete = false;
            ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Cut, "Cat", 1);
            Assert.Equal(4, cats.Collected);
            GameConstants.Tutorial.isComplete = true;
            ChallengeUtils.CheckChallenge(JsonClasses.Challenge.ACTION.Collect, "Floor", 40);
            Assert.True(floors.Completed);

            // Only the finished floors challenge is replaced: 5 and 8 stay, and the newcomer is
            // active, is not 1 and is in neither group 2 nor 3.
            ChallengeUtils.GetNewActiveChallenges();
            JsonClasses.Challenge next = GameConstants.Challenges.ActiveChallenges.Single(c => c.ID != 5 && c.ID != 8);
            Assert.NotEqual(1, next.ID);
            Assert.DoesNotContain(next.Group, new[] { 2, 3 });
            Assert.True(next.Active);
            Assert.False(floors.Active);
        }

        [Fact]
        public void AnAchievementTierOpensAtItsCountAndStaysToSpendUntilFinished()
        {
            Boot();
            // The Man tier opens at a count of 10: 9 opens nothing, one more opens it, and
            // completing it spends it.
            CalculateAchievements.Calculate("Man", 9);
            Assert.Equal(0, CalculateAchievements.GetActiveAchievementCount());
            CalculateAchievements.Calculate("Man", 1);
            Assert.Equal(1, CalculateAchievements.GetActiveAchievementCount());
            CalculateAchievements.CompleteActiveAchievement();
            Assert.Equal(0, CalculateAchievements.GetActiveAchievementCount());

            // Adding 300 opens nothing by itself; the call with an empty ID then opens the two
            // tiers the new count reached.
            CalculateAchievements.Calculate("Man", 300);
            Assert.Equal(0, CalculateAchievements.GetActiveAchievementCount());
            CalculateAchievements.Calculate(string.Empty);
            Assert.Equal(2, CalculateAchievements.GetActiveAchievementCount());
        }
    }
}
