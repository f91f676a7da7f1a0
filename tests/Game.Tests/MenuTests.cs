/*
 * Checks the main menu from boot: the first-start rules and nickname flow, the values read from
 * the save, nickname checks, buying and choosing heroes, and how Escape and the menu's windows
 * open and close. Boot is called again within a test to see what a second start keeps, and
 * BootWithSave writes the given keys first. Open() is read as the names of the windows on screen.
 * Several tests end by requiring Engine.Errors to be empty, so any logged error fails them.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : World
    {
        [Fact]
        public void FirstStartShowsTheRulesThenTheNicknameAndASecondStartGoesStraightToTheMenu()
        {
            // A start with no save shows the rules window first, and the nickname waits behind it.
            Boot();
            Assert.Contains("GameRules(Clone)", Open());
            Assert.DoesNotContain("NickName", Open());

            Driver.Run("press GameRules.AcceptRules");
            Assert.DoesNotContain("GameRules(Clone)", Open());
            Assert.Contains("NickName", Open());
            Driver.Run("type Bob");
            Driver.Run("press NickName.OnOkClick");

            // A second boot goes straight to the menu and counts two app starts.
            Boot();
            Assert.DoesNotContain("GameRules(Clone)", Open());
            Assert.DoesNotContain("NickName", Open());
            Assert.Contains("MainMenu(Clone)", Open());
            Assert.Equal(2, GameConstants.Statistics.AppStartCntr);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheMenuShowsMoneyBloodItemsAndBestFloorFromTheSave()
        {
            BootWithSave(("Money", 1234), ("AlienBlood", 7), ("Katana", 2), ("Helmet", 1), ("ClimberBestFloor", 42));

            // Money is grouped by thousands with a space: 1234 shows as "1 234".
            Assert.Equal("1 234", TopPanelFillItself.Instance.moneyTextField.text);
            Assert.Equal("7", TopPanelFillItself.Instance.bloodTextField.text);
            Assert.Equal("2", TopPanelFillItself.Instance.katanaTextField.text);
            Assert.Equal("1", TopPanelFillItself.Instance.helmetTextField.text);
            Assert.True(MainMenu.Instance.bestFloor.activeSelf);
            Assert.Equal("42", MainMenu.Instance.bestFloorCountLabel.text);
            Assert.True(LocalizationManager.GetIsReady());
        }

        [Fact]
        public void AnEmptyNicknameIsRefusedATypedOneIsKept()
        {
            // Rules already accepted, so the boot opens at the nickname.
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", 1);
            SPlayerPrefs.Save();
            Boot();
            // OK with nothing typed leaves the name empty, and the next boot shows the nickname
            // window again.
            Driver.Run("press NickName.OnOkClick");
            Assert.Equal("", GameConstants.Settings.Name);

            Boot();
            Assert.Contains("NickName", Open());
            Driver.Run("type Bob");
            Driver.Run("press NickName.OnOkClick");
            Assert.Equal("Bob", GameConstants.Settings.Name);
            Assert.DoesNotContain("NickName", Open());

            Boot();
            Assert.Equal("Bob", GameConstants.Settings.Name);
        }

        [Fact]
        public void BuyingAndChoosingAHeroChangesTheActiveHeroAndItsRecords()
        {
            BootWithSave(("Money", 60000), ("ClimberBestFloor", 12), ("NinjaBestFloor", 30));

            // 60000 less the price leaves 10000, so Ninja costs 50000; ActivePlayer becomes 1 and
            // BestFloor switches to Ninja's saved 30.
            Assert.Equal("pressed HeroHands.Choose", Driver.Run("press HeroHands.Choose Ninja"));
            Assert.Equal(10000, GameConstants.Money);
            Assert.True(GameConstants.isNinjaOrdered);
            Assert.True(GameConstants.Achievements.BuyNinja);
            Assert.Equal(1, GameConstants.ActivePlayer);
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Equal(30, GameConstants.BestFloor);

            // Builder costs more than the 10000 left: the hero stays Ninja and a popup shows the
            // localized not-enough-money text.
            Driver.Run("press HeroHands.Choose Builder");
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Contains("PopupOk", Open());
            Assert.Equal(LocalizationManager.GetLocalizedValue("Shop_NotEnoughMoney"), PopupOkWindow.Instance.itsText.text);

            // After a reboot the bought hero is still chosen; switching back to Climber costs
            // nothing and restores its best floor of 12.
            Boot();
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Equal("Prefabs/Players/Ninja", GameConstants.Player.Prefab);
            Driver.Run("press HeroHands.Choose Climber");
            Assert.Equal("Climber", GameConstants.Player.ID);
            Assert.Equal(12, GameConstants.BestFloor);
            Assert.Equal(10000, GameConstants.Money);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EscapeActsOnTheWindowOnTopOnlyAndTheMenusWindowsOpenAndClose()
        {
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", 1);
            SPlayerPrefs.Save();
            Boot();
            // Escape with the nickname window up closes it and opens no exit window.
            Driver.Run("key Escape");
            Driver.Frames(30);
            Assert.DoesNotContain("NickName", Open());
            Assert.DoesNotContain("ExitGameWindow", Open());
            Driver.Quit();

            BootWithSave();
            OpenableWindow play = MainMenu.Instance.playButtonWindow;
            Assert.Contains("Tips", Open());
            // While Tips is open the play panel sits at its closed position; within 100 frames of
            // closing Tips it slides to within 1 unit of its open position.
            Assert.Equal(play.closedPosition.transform.position, play.window.transform.position);
            Driver.Run("click Tips/Close");
            Driver.Frames(100);
            Assert.DoesNotContain("Tips", Open());
            Assert.True(Vector3.Distance(play.openedPosition.transform.position, play.window.transform.position) < 1f);

            Driver.Run("press MainMenu.ShowSettings");
            // With Settings on top, Escape acts on it and not on the menu, so no exit window
            // opens.
            Driver.Run("key Escape");
            Assert.DoesNotContain("ExitGameWindow", Open());
            Driver.Run("click Settings/Close");
            Driver.Run("press MainMenu.OpenInfoWindow");
            Assert.Contains("Info", Open());
            Driver.Run("click Info/Close");
            Assert.DoesNotContain("Settings", Open());
            Assert.DoesNotContain("Info", Open());
            // Only with no window left does Escape reach the menu and open the exit window.
            Driver.Run("key Escape");
            Assert.Contains("ExitGameWindow", Open());

            Driver.Run("press ExitGameWindow.CloseWindow");
            Driver.Run("press MainMenu.ShowShareWindow");
            Assert.Contains("Share", Open());
            Driver.Run("press MainMenu.CloseAppButtonPressed");
            // isQuitting is cleared before the quit button, so the assert sees that button's own
            // effect, and again after it, so later tests start clear.
            Application.isQuitting = false;
            Driver.Run("press ExitGameWindow.QuitGame");
            Assert.True(Application.isQuitting);
            Application.isQuitting = false;
        }
    }
}
