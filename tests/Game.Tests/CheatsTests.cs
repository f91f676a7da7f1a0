/*
 * Opens the cheats panel through the menu and checks what it does: typed rows reach the game's
 * values when a run starts, and apply only once. It also checks that ClearCheats resets a cheat,
 * that a kill row sets a count to what is typed, and that a challenge's cheat button completes the
 * challenge. Each test boots from a save, opens the panel with OpenCheatsAndType, and drives the
 * UI by name through Driver.Run. Dispose turns god mode off so the panel's toggle does not carry
 * into the next test.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CheatsTests : World
    {
        static void BootAfterTheTutorial()
        {
            BootWithSave(("Tutorial.isComplete", 1), ("GameConstants.HowToPlayBeenShowed", 1));
            // A fixed seed, so anything random after boot repeats the same way on each run of the
            // test.
            Random.InitState(3);
        }

        static void TapVersion(int times)
        {
            for (int i = 0; i < times; i++)
                Driver.Run("press ShowCheats.OnVersionClicked");
        }

        /// <summary>Opens the panel and types into its rows: money, blood, katana, helmet, start floor.</summary>
        static void OpenCheatsAndType(params string[] values)
        {
            // Ten taps open the panel, and the first test shows that nine do not; the two frames
            // let the panel come up before its rows are read.
            TapVersion(10);
            Driver.Frames(2);
            string[] rows = Object.FindObjectOfType<Cheats>().content.GetComponentsInChildren<CheatItem>().Select(r => r.description.text).ToArray();
            // Typed values go to "field 1", "field 2" and so on by position, so these five rows
            // must stay in this order or money would land in another row.
            Assert.Equal(new[] { "Money", "Blood", "Katana", "Helmet", "Start Floor (-8)" }, rows.Take(5));
            for (int i = 0; i < values.Length; i++)
                Driver.Run("field " + (i + 1) + " " + values[i]);
        }

        public override void Dispose()
        {
            GameConstants.Cheats.GodMode = false;
            base.Dispose();
        }

        [Fact]
        public void TenTapsOpenTheCheatsItsValuesAreInTheGameItStartsAndGodModeKeepsTheHeroAlive()
        {
            BootAfterTheTutorial();
            // One tap short of the ten that open the panel.
            TapVersion(9);
            Assert.DoesNotContain("CheatsPanel", Scenes.OpenWindows());
            OpenCheatsAndType("60000", "40", "3", "2", "30");
            Assert.Contains("CheatsPanel", Scenes.OpenWindows());
            // The panel's toggle is the god mode that later keeps the hero alive when the cat
            // lands on it.
            Driver.Run("press Toggle.set_isOn True");

            Driver.Run("press Cheats.StartGame");
            Driver.Frames(60);
            Assert.Equal("Game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(60000, GameConstants.Money);
            Assert.Equal(40, GameConstants.AlienBlood);
            Assert.Equal(3, GameConstants.Katana);
            Assert.Equal(2, GameConstants.Helmet);
            Assert.Equal(30, GameConstants.MaxFloor);

            // With katana and helmet emptied, god mode is the only thing between the cat and a
            // game over.
            GameConstants.Katana = GameConstants.Helmet = 0;
            JsonClasses.EnemyParam cat = ToTheTop.BuildingController.Instance.windowedEnemys.enemysList.First(e => e.ID == "Cat");
            GameObject enemy = Object.Instantiate(Resources.Load<GameObject>(cat.PrefabPath), GameObject.Find("GameRoot/EnemyManager/FallingEnemy").transform);
            enemy.GetComponent<Enemy>().Initialize(cat);
            enemy.transform.position = Player.Instance.transform.position;
            Driver.Frames(20);
            Assert.False(GameConstants.isGameOver);

            // the typed values applied once: a hero bought after that run stays paid for
            Driver.Run("click Pause");
            Driver.Run("press GameUI.Dead");
            Driver.Frames(100);
            Driver.Run("press GameOver.ShowMainMenu");
            Driver.Frames(60);
            Driver.Run("press HeroHands.Choose Ninja");
            Assert.Equal("Ninja", GameConstants.Player.ID);
            int money = GameConstants.Money;
            // Choosing Ninja bought it out of the 60000, so a lower balance proves the purchase
            // was charged.
            Assert.True(money < 60000);
            Driver.Run("press MainMenu.StartGame");
            Driver.Frames(10);
            // A new start must not reapply the typed 60000: the balance after the purchase stands.
            Assert.Equal(money, GameConstants.Money);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ClearCheatsStaysClearedAndTheKillRowsAddOnlyWhatIsTyped()
        {
            BootWithSave(("DeadCntr", 3));
            OpenCheatsAndType();
            // A value is typed in row 13 before the clear, and EnergyPossibility still reads 0
            // after it.
            Driver.Run("field 13 50");
            Driver.Run("press Cheats.ClearCheats");
            Driver.Frames(2);
            Assert.Equal(0, GameConstants.Cheats.EnergyPossibility);
            JsonClasses.AchievementParams deads = CalculateAchievements.GetAchievements().achievementsList.Single(a => a.ID == "Deads");
            // The saved DeadCntr of 3 is untouched by the clear.
            Assert.Equal(3, deads.Quantity);

            // Row 6 takes 5 and is applied on leaving for the menu: the Deads quantity ends at 5,
            // the typed value, not 3 plus 5.
            Driver.Run("field 6 5");
            Driver.Run("press Cheats.MainMenu");
            Driver.Frames(2);
            Assert.Equal(5, deads.Quantity);
        }

        [Fact]
        public void AChallengesCheatButtonCompletesIt()
        {
            BootAfterTheTutorial();
            OpenCheatsAndType();
            Driver.Run("press MainMenu.ShowChallenge");
            Driver.Frames(20);
            // The first active challenge starts incomplete, so the later True can only come from
            // the cheat button.
            Assert.False(GameConstants.Challenges.ActiveChallenges[0].Completed);

            Driver.Run("press ChallengeCheatsItem.CheatButtonPressed");
            Assert.True(GameConstants.Challenges.ActiveChallenges[0].Completed);
        }
    }
}
