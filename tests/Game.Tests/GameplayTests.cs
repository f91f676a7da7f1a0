/*
 * Plays runs and the tutorial through the UI and checks the game's rules: climbing and window
 * filling, pickups, weather sound, pause, the whale bonus, and death with its result screen. It
 * also covers katana and helmet charges, floor counting, the best-floor coin bonus, the
 * interstitial's conditions and the rewarded revival. Each test boots through the local
 * BootWithSave, which fixes the seed and clears recorded ad calls; most then call StartRun, which
 * leaves god mode on until Die turns it off. ThrowAtHero and PutAtHero build enemies and items
 * from the game's own JSON data on the hero, so contact follows within a few frames. Dispose
 * resets the flags and ad states a test may leave set.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GameplayTests : World
    {
        /// <summary>A save as an earlier start left it (rules accepted, a name, no experiment), then a start.</summary>
        static void BootWithSave(bool tutorialComplete, params (string key, int value)[] values)
        {
            // Pins experiment2ID to none so every test takes the same branch, and writes
            // Tutorial.isComplete from the bool: true gives 1, false gives 0.
            World.BootWithSave(values.Append(("GameConstants.experiment2ID", (int)GameConstants.Experiment2.none)).Append(("Tutorial.isComplete", tutorialComplete ? 1 : 0)).ToArray());
            // Seed 1 makes the random parts of a run repeat across test runs.
            Random.InitState(1);
            // Clears the recorded ad calls so asserts on "show" see only this test's calls.
            Appodeal.Calls.Clear();
        }

        /// <summary>Play on a finished tutorial, the "how to play" window closed, the loading stub gone. The cheats
        /// panel's god mode keeps the hero alive while a test watches; the tests of death take it off.</summary>
        static void StartRun(params (string key, int value)[] values)
        {
            BootWithSave(true, values);
            Driver.Run("press MainMenu.StartGame");
            Driver.Run("press HowToPlayWindow.CloseWindow");
            // God mode goes on before the frames run, so nothing that reaches the hero while the
            // run settles can end it.
            GameConstants.Cheats.GodMode = true;
            // The 60 frames let the queued scene load happen, since LoadScene only adds it to
            // SceneManager's pending list.
            Driver.Frames(60);
        }

        public override void Dispose()
        {
            // a tutorial left dead keeps the (static) pause: a new start of the app would not
            GameConstants.Tutorial.isPaused = false;
            // A test of tutorial death leaves isDead true, so it is cleared along with the pause.
            GameConstants.Tutorial.isDead = false;
            GameConstants.Cheats.GodMode = false;
            // Ad load states set by a test are switched off so the next test finds no ad ready.
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, false);
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, false);
            // The seed goes back to a time-based one so the fixed seeds here do not carry into
            // other tests.
            Random.InitState(System.Environment.TickCount);
            base.Dispose();
        }

        static string Scene()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>An enemy of the data thrown at the hero from just above, in the hero's column.</summary>
        internal static GameObject ThrowAtHero(string id)
        {
            // First throws if the data has no enemy with that ID.
            JsonClasses.EnemyParam param = ToTheTop.BuildingController.Instance.windowedEnemys.enemysList.First(e => e.ID == id);
            GameObject enemy = Object.Instantiate(Resources.Load<GameObject>(param.PrefabPath), GameObject.Find("GameRoot/EnemyManager/FallingEnemy").transform);
            enemy.name = param.ID;
            // The hero's z grows as it climbs, so 0.5 ahead on z puts the enemy in its way.
            enemy.transform.position = Player.Instance.transform.position + new Vector3(0f, 0f, 0.5f);
            enemy.GetComponent<Enemy>().Initialize(param);
            return enemy;
        }

        /// <summary>An item of the data put where the hero is.</summary>
        static void PutAtHero(string id)
        {
            // The item list is parsed from the WindowedItems JSON on each call rather than taken
            // from the loaded building data.
            JsonClasses.ItemParams param = JsonUtility.FromJson<JsonClasses.Items>(Resources.Load<TextAsset>("JsonData/WindowedItems").text).itemsList.First(i => i.ID == id);
            // An item with no PrefabPath of its own uses the prefab of its first possibility.
            GameObject item = Object.Instantiate(Resources.Load<GameObject>(param.PrefabPath ?? param.possibilities[0].PrefabPath), GameObject.Find("GameRoot/EnemyManager/FallingEnemy").transform);
            item.GetComponent<Item>().Initialize(param);
            item.transform.position = Player.Instance.transform.position;
        }

        internal static GameObject Die(string by = "Cat")
        {
            // God mode off first, or a hero started by StartRun would survive; 20 frames give the
            // enemy time to reach it.
            GameConstants.Cheats.GodMode = false;
            GameObject enemy = ThrowAtHero(by);
            Driver.Frames(20);
            return enemy;
        }

        /// <summary>The player taps OK on the tutorial's text popup.</summary>
        static void TapOk()
        {
            // Fails at once if the popup is not showing, rather than invoking a hidden button.
            Assert.True(PopupOkWindow.Instance.itsPanel.activeInHierarchy);
            PopupOkWindow.Instance.okButton.onClick.Invoke();
            Driver.Frames(2);
        }

        [Fact]
        public void PlayClimbsTheFloorsFillsTheWindowsFromTheDataAndItemsTouchedAddTheirValue()
        {
            StartRun();
            Assert.Equal("Game", Scene());
            int floor = GameConstants.MaxFloor;
            float z = Player.Instance.transform.position.z;

            // Holding the screen climbs: 100 frames must gain more than three floors, and the
            // label shows MaxFloor minus 1, for example "9" at MaxFloor 10.
            Driver.Hold(true);
            Driver.Frames(100);
            Assert.True(Player.Instance.transform.position.z > z);
            Assert.True(GameConstants.MaxFloor > floor + 3);
            Assert.Equal((GameConstants.MaxFloor - 1).ToString(), GameUI.Instance.Floor.text);

            // Every window's Enemy child is gathered: at least one enemy and one item must appear,
            // and each enemy's name must be an ID from the data.
            var inWindows = GameObject.FindGameObjectsWithTag("Window").SelectMany(w => w.transform.Find("Enemy").Cast<Transform>()).ToList();
            var enemyIds = ToTheTop.BuildingController.Instance.windowedEnemys.enemysList.Select(e => e.ID).ToList();
            Assert.Contains(inWindows, t => t.GetComponent<Enemy>() != null);
            Assert.All(inWindows.Where(t => t.GetComponent<Enemy>() != null), t => Assert.Contains(t.name, enemyIds));
            Assert.Contains(inWindows, t => t.GetComponent<Item>() != null);

            int money = GameConstants.Money;
            PutAtHero("Money");
            Driver.Frames(5);
            // One Money pickup adds 10.
            Assert.Equal(money + 10, GameConstants.Money);

            PutAtHero("Energy");
            Driver.Frames(5);
            Assert.True(GameConstants.isEnergy);
            Assert.Equal(210, GameConstants.Speed.ENERGY_SPEED);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AfterASunnySpellTheWindOrRainIsHeardAgain()
        {
            StartRun();
            AudioSource sound = WheaherManager.Instance.audioSource;
            // the weather's timer, sooner: a new weather every 2.4 s until wind or rain follows a sun that stopped their sound
            bool sunAfterSound = false;
            // Stops once a sun has followed a stopped sound and a non-sun weather has come after
            // it, or after 30 tries; for example, sun on try 4 and rain on try 5 end the loop.
            for (int i = 0; i < 30 && !(sunAfterSound && !GameConstants.Weather.isShadowEnabled); i++)
            {
                // Records a sun that came after a sound: a clip was set earlier but is not playing
                // while shadows are on.
                sunAfterSound |= sound.clip != null && !sound.isPlaying && GameConstants.Weather.isShadowEnabled;
                WheaherManager.Instance.SetNewWeather();
                Driver.Frames(120);
            }
            Assert.True(sunAfterSound);
            Assert.True(sound.isPlaying);
            // Volume back to full, compared to two decimal places.
            Assert.Equal(1f, sound.volume, 2);
        }

        [Fact]
        public void EscapePausesTheRunAndContinueResumesIt()
        {
            StartRun();
            Driver.Run("key Escape");
            Assert.Contains("PauseWindow", Open());
            // Pause sets isGameOver; the first floor's z staying the same over 50 frames shows the
            // run is frozen.
            Assert.True(GameConstants.isGameOver);
            Transform floor = GameObject.FindGameObjectsWithTag("Floor")[0].transform;
            float z = floor.position.z;
            Driver.Frames(50);
            Assert.Equal(z, floor.position.z);

            Driver.Run("press GameUI.Continue");
            Assert.DoesNotContain("PauseWindow", Open());
            Assert.False(GameConstants.isGameOver);
            Driver.Frames(10);
            // Ten frames after Continue the floors move again.
            Assert.NotEqual(z, floor.position.z);
        }

        [Fact]
        public void EscapePausesTheTutorialAndContinueResumesIt()
        {
            BootWithSave(false);
            Driver.Run("press MainMenu.StartGame");
            Driver.Run("press SkipTutorial.PlayTutorialNow");
            Driver.Run("press HowToPlayWindow.CloseWindow");
            TapOk();
            EnemyManager.Instance.CreateEnemy(1, 0);
            // The newest child of fallingEnemy is taken as the enemy CreateEnemy just made.
            Transform enemy = EnemyManager.Instance.fallingEnemy.GetChild(EnemyManager.Instance.fallingEnemy.childCount - 1);
            Transform floor = GameObject.FindGameObjectsWithTag("Floor")[0].transform;
            Driver.Frames(5);
            Driver.Run("key Escape");
            Assert.Contains("PauseWindow", Open());
            float z = enemy.position.z, floorZ = floor.position.z;
            Driver.Frames(100);
            // Both the enemy and the floors hold still for 100 frames under pause.
            Assert.Equal(z, enemy.position.z);
            Assert.Equal(floorZ, floor.position.z);

            Driver.Run("press Tutorial.Continue");
            Driver.Frames(10);
            Assert.NotEqual(z, enemy.position.z);
        }

        [Fact]
        public void ABoxsEnemyBonusDropsTheWhaleWhoseGodModeEndsWhenThePlayerHoldsTheScreenUnderIt()
        {
            StartRun();
            Driver.Hold(true);
            Driver.Frames(40);
            Driver.Release();
            // Box pickups are placed until one counts in EnemyBoxCntr, at most 50 tries.
            for (int i = 0; i < 50 && GameConstants.Statistics.EnemyBoxCntr == 0; i++)
            {
                PutAtHero("Box");
                Driver.Frames(5);
            }
            Transform falling = EnemyManager.Instance.fallingEnemy;
            // For up to 600 frames the screen is held 50 of every 100 frames and released for the
            // rest, until the whale named "DON'T PANIC" appears under FallingEnemy.
            for (int i = 0; i < 600 && falling.Find("DON'T PANIC") == null; i++)
            {
                Driver.Hold(i % 100 < 50);
                Driver.Frames(1);
            }
            Driver.Release();
            Driver.Frames(2);
            Assert.NotNull(falling.Find("DON'T PANIC"));
            Assert.True(GameConstants.isWhalePetunGodMode);
            Assert.False(GameConstants.isWhale_petun);

            // After 100 frames, a 5-frame hold ends the whale's god mode.
            Driver.Frames(100);
            Driver.Hold(true);
            Driver.Frames(5);
            Assert.False(GameConstants.isWhalePetunGodMode);
        }

        [Fact]
        public void EachDeathCountsOnceForTheDeadsAchievement()
        {
            StartRun();
            int deads = GameConstants.Achievements.DeadCntr;
            Die();
            Driver.Frames(60);
            Driver.Run("press GameOver.RetartGame");
            Driver.Frames(60);
            Die();
            // Two deaths raise both DeadCntr and the Deads quantity by exactly 2, one per death,
            // across a restart.
            Assert.Equal(deads + 2, GameConstants.Achievements.DeadCntr);
            Assert.Equal(deads + 2, CalculateAchievements.achievementsList.achievementsList.First(a => a.ID == "Deads").Quantity);
        }

        [Fact]
        public void DeathShowsTheDeathScreenThenTheResultsSavesTheBestFloorAsksForTheAdAndRestartOrMenuFollow()
        {
            StartRun();
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);
            // FloorCntr 100 and DeadsCntr 4 put the interstitial one death away, as the
            // interstitial test below traces.
            GameConstants.Ads.FloorCntr = 100;
            GameConstants.Ads.DeadsCntr = 4;
            Driver.Hold(true);
            Driver.Frames(50);
            // The floor shown and saved is MaxFloor minus 1, read before death.
            int floor = GameConstants.MaxFloor - 1;

            Die("Cat");
            Assert.True(GameConstants.isGameOver);
            Assert.Equal("Cat", GameConstants.WasKilledBy);
            Assert.Contains("DeadUI", Open());
            // 150 frames take the screen from the death panel to the results.
            Driver.Frames(150);
            Assert.DoesNotContain("DeadUI", Open());
            Assert.Contains("GameOver", Open());
            Assert.Equal(floor.ToString(), DeadUI.Instance.resultPanel.GetComponent<GameOver>().Floor.text);
            Assert.Equal(floor, GameConstants.BestFloor);
            Assert.Equal(floor, SPlayerPrefs.GetInt("ClimberBestFloor", 0));
            // This death is the fifth, with 100 floors counted, so the interstitial is shown.
            Assert.Contains("show " + Appodeal.INTERSTITIAL, Appodeal.Calls);

            Driver.Release();
            Driver.Run("press GameOver.RetartGame");
            Driver.Frames(60);
            Assert.Equal("Game", Scene());
            Assert.DoesNotContain("HowToPlay", Open());
            Assert.False(GameConstants.isGameOver);
            // Restart begins a new run below the floor reached before.
            Assert.True(GameConstants.MaxFloor < floor);

            Die();
            Driver.Frames(60);
            Driver.Run("press GameOver.ShowMainMenu");
            Driver.Frames(10);
            // The menu load was queued by SceneManager and done on a later frame, hence the 10
            // frames before the check.
            Assert.Equal("MainMenu", Scene());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayOffersTheTutorialItsStepsWaitForTheTapsAndDyingThereLetsItContinue()
        {
            BootWithSave(false);
            Driver.Run("press MainMenu.StartGame");
            Assert.Contains("StartTutorialWindow", Open());
            Driver.Run("press SkipTutorial.PlayTutorialNow");
            Driver.Frames(5);
            Assert.Equal("Tutorial", Scene());
            Assert.Contains("HowToPlay", Open());

            Driver.Run("press HowToPlayWindow.CloseWindow");
            TapOk();
            Driver.Run("hold right");
            Driver.Frames(50);
            // Holding right leaves step 1 waiting at currentStep 1; only the hold to the left
            // completes it.
            Assert.Equal(1, GameConstants.Tutorial.currentStep);
            Driver.Run("hold left");
            Driver.Frames(150);
            Assert.True(GameConstants.Tutorial.isStep1Complete);
            TapOk();
            Driver.Run("hold right");
            Driver.Frames(80);
            Assert.True(GameConstants.Tutorial.isStep2Complete);
            Assert.Equal(3, GameConstants.Tutorial.currentStep);

            // step 3 drops things to dodge: the player climbs into one instead
            Driver.Frames(60);
            TapOk();
            Transform falling = GameObject.Find("GameRoot/EnemyManager/FallingEnemy").transform;
            // Each frame, the first falling thing above the hero sets the hold: true when it is at
            // negative x, false otherwise. This steers the hero into its path until the tutorial
            // records a death.
            for (int i = 0; i < 300 && !GameConstants.Tutorial.isDead; i++)
            {
                Transform above = falling.Cast<Transform>().FirstOrDefault(t => t.position.z > Player.Instance.transform.position.z);
                if (above != null)
                    Driver.Hold(above.position.x < 0);
                Driver.Frames(1);
            }
            Assert.True(GameConstants.Tutorial.isDead);
            Assert.True(DeadUI.Instance.canvas.enabled);

            // Continue keeps the player in the tutorial: same scene, no longer dead, still not
            // complete, still at step 3.
            Driver.Run("press Tutorial.ContinueTutorial");
            Driver.Frames(5);
            Assert.Equal("Tutorial", Scene());
            Assert.False(GameConstants.Tutorial.isDead);
            Assert.False(GameConstants.Tutorial.isComplete);
            Assert.Equal(3, GameConstants.Tutorial.currentStep);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SkipOnTheTutorialOfferMarksItCompleteAndLoadsTheGame()
        {
            BootWithSave(false);
            // Tips closed, then the gift box's reward taken, which counts 1000 in this run's money
            // statistics.
            Driver.Run("click Tips/Close");
            Driver.Frames(100);
            Driver.Run("click GiftBox");
            Driver.Frames(200);
            Driver.Run("click GetRow/Get");
            Assert.Equal(1000, GameConstants.OneGameStatistics.Money);
            Driver.Run("press MainMenu.StartGame");
            Driver.Run("press SkipTutorial.SkipTutorialNow");
            Driver.Frames(5);
            Assert.Equal("Game", Scene());
            Assert.True(GameConstants.Tutorial.isComplete);
            Assert.Equal(1, SPlayerPrefs.GetInt("Tutorial.isComplete", 0));
            // Skipping marks the tutorial complete in GameConstants and in the save, and the new
            // game's run money starts at 0.
            Assert.Equal(0, GameConstants.OneGameStatistics.Money);
        }

        [Theory]
        [InlineData("Cat", 1, 0, true)]
        [InlineData("Bottle", 0, 1, true)]
        [InlineData("Cat", 0, 1, false)]
        public void AnEnemyIsCutByAKatanaOrBrokenByAHelmetAsItsDamageIdsSayAtTheCostOfTheChargeElseItKills(string enemy, int katana, int helmet, bool survives)
        {
            StartRun();
            GameConstants.Katana = katana;
            GameConstants.Helmet = helmet;
            GameObject thrown = Die(enemy);
            Assert.Equal(!survives, GameConstants.isGameOver);
            if (survives)
            {
                // Surviving spends the one charge, so the sum falls from 1 to 0, and the enemy's
                // collider is turned off so it cannot hit again.
                Assert.Equal(0, GameConstants.Katana + GameConstants.Helmet);
                Assert.False(thrown.GetComponent<BoxCollider>().enabled);
            }
            else
            {
                // A death leaves the charge unspent.
                Assert.Equal(katana + helmet, GameConstants.Katana + GameConstants.Helmet);
            }
        }

        [Fact]
        public void InGodModeAnEnemyThatACutAndABreakBothStopIsRewardedOnce()
        {
            StartRun();
            GameConstants.isGodModeRevive = true;
            // Revive god mode lasts 100 s, long enough to cover the cat's fall.
            GameConstants.GodModeReviveTime = 100f;
            JsonClasses.EnemyParam cat = ToTheTop.BuildingController.Instance.windowedEnemys.enemysList.First(e => e.ID == "Cat");
            // Adds a helmet damage ID to the shared data entry for the cat, so both a cut and a
            // break apply to it; CatCntr must still rise by only 1.
            cat.Damage = cat.Damage.Append(new JsonClasses.Damage { ID = "Helmet_" }).ToArray();
            int cats = GameConstants.OneGameStatistics.CatCntr;
            ThrowAtHero("Cat");
            Driver.Frames(20);
            Assert.Equal(cats + 1, GameConstants.OneGameStatistics.CatCntr);
        }

        [Fact]
        public void TwoEnemiesCutTogetherPlayTheCutTwice()
        {
            StartRun();
            GameConstants.Katana = 2;
            ThrowAtHero("Cat");
            ThrowAtHero("Cat");
            int frames = 0;
            // Two charges and two cats: the loop waits up to 20 frames for both charges to be
            // spent.
            while (GameConstants.Katana > 0 && frames++ < 20)
                Driver.Frames(1);
            Assert.Equal(0, GameConstants.Katana);
            // a cut shows its frames for 0.24 s (6 frames of 0.04 s): the second one follows the first
            Driver.Frames(18);
            Assert.Contains("arm_attack", ClimberAnimationControl.Instance.armRenderer.sprite.name);
        }

        [Fact]
        public void InTheTutorialAHelmetBreaksAndAKatanaCutsTheFallingThingsWithoutOneTheyKill()
        {
            BootWithSave(false);
            Driver.Run("press MainMenu.StartGame");
            Driver.Run("press SkipTutorial.PlayTutorialNow");
            Driver.Run("press HowToPlayWindow.CloseWindow");
            TapOk();
            // step 1 waits for a tap on the left: the hero stays in the right column (side 0)
            GameConstants.Tutorial.haveHelmet = true;
            EnemyManager.Instance.CreateEnemy(1, 0, 300);
            Driver.Frames(100);
            Assert.False(GameConstants.Tutorial.haveHelmet);
            Assert.False(GameConstants.Tutorial.isDead);

            // Same for the katana with the next enemy.
            GameConstants.Tutorial.haveKatana = true;
            EnemyManager.Instance.CreateEnemy(2, 0, 300);
            Driver.Frames(100);
            Assert.False(GameConstants.Tutorial.haveKatana);
            Assert.False(GameConstants.Tutorial.isDead);

            int money = GameConstants.Money;
            PutAtHero("Money");
            Driver.Frames(5);
            // Tutorial money matches exactly what the pickup added.
            Assert.Equal(GameConstants.Money - money, Tutorial.Instance.TutorialMoney);
            Assert.True(Tutorial.Instance.TutorialMoney > 0);

            int deaths = GameConstants.Tutorial.deadCntd;
            // With no helmet or katana left, this enemy kills: isDead is set, the death screen
            // shows, and deadCntd rises by one.
            EnemyManager.Instance.CreateEnemy(0, 0, 300);
            Driver.Frames(100);
            Assert.True(GameConstants.Tutorial.isDead);
            Assert.True(DeadUI.Instance.canvas.enabled);
            Assert.Equal(deaths + 1, GameConstants.Tutorial.deadCntd);
        }

        [Fact]
        public void AKatanaOrHelmetIsTakenOnlyIntoAFreeSlotAndWindowsOfferNoneWhenTheSlotsAreFull()
        {
            StartRun();
            // With the one katana slot already full the pickup is refused; once the count is
            // emptied, the same pickup fills the slot.
            GameConstants.isKatanaEnabled = true;
            GameConstants.KatanaSlot = 1;
            GameConstants.Katana = 1;
            PutAtHero("Katana");
            Driver.Frames(5);
            Assert.Equal(1, GameConstants.Katana);
            GameConstants.Katana = 0;
            PutAtHero("Katana");
            Driver.Frames(5);
            Assert.Equal(1, GameConstants.Katana);

            GameConstants.isHelmetEnabled = true;
            GameConstants.HelmetSlot = 1;
            GameConstants.Helmet = 1;
            var items = ToTheTop.BuildingController.windowedItems.itemsList.Select(i => i.ID).ToList();
            // 300 draws of the item index, where a negative index means no item. With both slots
            // full, none may be a katana or helmet, and money must still appear.
            var offered = Enumerable.Range(0, 300).Select(i => ToTheTop.BuildingController.GetItemIndex()).Where(i => i >= 0).Select(i => items[i]).ToList();
            Assert.DoesNotContain("Katana", offered);
            Assert.DoesNotContain("Helmet", offered);
            Assert.Contains("Money", offered);
        }

        [Fact]
        public void EachRopePassedCountsItsFloorOnceInTheTotalsAndTheAdCounter()
        {
            StartRun();
            // Start values of the floor, the total floors and the ad floor counter.
            int start = GameConstants.MaxFloor, total = GameConstants.Statistics.TotalFloors, ads = GameConstants.Ads.FloorCntr;
            Driver.Hold(true);
            Driver.Frames(60);
            Driver.Release();
            Driver.Frames(60);
            Driver.Hold(false);
            Driver.Frames(60);
            int floors = GameConstants.MaxFloor - start;
            Assert.True(floors > 5);
            // Each floor climbed adds exactly one to both counters: 8 floors climbed add 8 to
            // each.
            Assert.Equal(total + floors, GameConstants.Statistics.TotalFloors);
            Assert.Equal(ads + floors, GameConstants.Ads.FloorCntr);
            // The building already holds a floor named one above MaxFloor.
            Assert.Contains(GameObject.FindGameObjectsWithTag("Floor"), f => f.name == (GameConstants.MaxFloor + 1).ToString());
        }

        [Theory]
        [InlineData(0, 30)]
        [InlineData(1000, 10)]
        public void ANewBestFloorTriplesTheRunsCoins(int bestFloor, int coins)
        {
            StartRun(("ClimberBestFloor", bestFloor));
            int money = GameConstants.Money;
            PutAtHero("Money");
            Driver.Hold(true);
            Driver.Frames(30);
            Die();
            Driver.Frames(200);
            Assert.Equal(money + coins, GameConstants.Money);
            // The best floor becomes the larger of the saved one and the floor reached, MaxFloor
            // minus 1.
            Assert.Equal(System.Math.Max(bestFloor, GameConstants.MaxFloor - 1), GameConstants.BestFloor);
        }

        [Fact]
        public void TheInterstitialWaitsForFiveDeathsAndAHundredFloorsAndNeverShowsWithRemoveAds()
        {
            StartRun();
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);
            GameConstants.Ads.FloorCntr = 0;
            // With DeadsCntr 4 and FloorCntr 0, the fifth death alone does not show the ad, and
            // the count stays at 5.
            GameConstants.Ads.DeadsCntr = 4;
            Die();
            Driver.Frames(60);
            Assert.DoesNotContain("show " + Appodeal.INTERSTITIAL, Appodeal.Calls);
            Assert.Equal(5, GameConstants.Ads.DeadsCntr);

            // With 100 floors counted, the next death shows the ad and resets both counters to 0.
            GameConstants.Ads.FloorCntr = 100;
            Driver.Run("press GameOver.RetartGame");
            Driver.Frames(60);
            Die();
            Driver.Frames(60);
            Assert.Contains("show " + Appodeal.INTERSTITIAL, Appodeal.Calls);
            Assert.Equal(0, GameConstants.Ads.DeadsCntr);
            Assert.Equal(0, GameConstants.Ads.FloorCntr);

            Appodeal.Calls.Clear();
            Appodeal.SetLoaded(Appodeal.INTERSTITIAL, true);
            GameConstants.Ads.FloorCntr = 100;
            GameConstants.Ads.DeadsCntr = 4;
            // With RemoveAds on, the ad is still checked for being loaded but is not shown.
            GameConstants.Shop.RemoveAds = true;
            Driver.Run("press GameOver.RetartGame");
            Driver.Frames(60);
            Die();
            Driver.Frames(60);
            // RemoveAds goes back off before the asserts, so a failing assert cannot leave it on
            // for later tests.
            GameConstants.Shop.RemoveAds = false;
            Assert.Contains("isLoaded " + Appodeal.INTERSTITIAL, Appodeal.Calls);
            Assert.DoesNotContain("show " + Appodeal.INTERSTITIAL, Appodeal.Calls);
        }

        [Fact]
        public void WithARewardedVideoTheDeathScreenOffersARevivalThatShieldsTheHeroWhileRevivalsLast()
        {
            StartRun();
            // One revival is allowed and a rewarded video is ready: the death screen shows the
            // revive button and stays up for 100 frames.
            GameConstants.RevivalAdCount = 1;
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            Die();
            Assert.True(DeadUI.Instance.reviveButton.activeSelf);
            Driver.Frames(100);
            Assert.Contains("DeadUI", Open());

            Driver.Run("click Revive");
            Assert.False(GameConstants.isGameOver);
            Assert.DoesNotContain("DeadUI", Open());
            // Revival ends the game over, closes the death screen, turns god mode on and brings
            // RevivalCount to 1.
            Assert.True(Utils.IsGodMode());
            Assert.Equal(1, GameConstants.RevivalCount);

            // A video is loaded again, yet the next death offers no revive because the one allowed
            // revival is used.
            Appodeal.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            Driver.Frames(200);
            Die();
            Assert.False(DeadUI.Instance.reviveButton.activeSelf);
            Driver.Frames(60);
            // Without a revival the result screen follows.
            Assert.Contains("GameOver", Open());
        }
    }
}
