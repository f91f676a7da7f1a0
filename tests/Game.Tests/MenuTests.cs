using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : World
    {
        [Fact]
        public void J1_FirstStartShowsTheRulesThenTheNicknameAndASecondStartGoesStraightToTheMenu()
        {
            Driver.Boot();
            Assert.Contains("GameRules(Clone)", Open());
            Assert.DoesNotContain("NickName", Open());

            Driver.Run("press GameRules.AcceptRules");
            Assert.DoesNotContain("GameRules(Clone)", Open());
            Assert.Contains("NickName", Open());
            Driver.Run("type Bob");
            Driver.Run("press NickName.OnOkClick");

            Driver.Boot();
            Assert.DoesNotContain("GameRules(Clone)", Open());
            Assert.DoesNotContain("NickName", Open());
            Assert.Contains("MainMenu(Clone)", Open());
            Assert.Equal(2, GameConstants.Statistics.AppStartCntr);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J1_TheMenuShowsMoneyBloodItemsAndBestFloorFromTheSave()
        {
            BootWithSave(("Money", 1234), ("AlienBlood", 7), ("Katana", 2), ("Helmet", 1), ("ClimberBestFloor", 42));

            Assert.Equal("1 234", TopPanelFillItself.Instance.moneyTextField.text);
            Assert.Equal("7", TopPanelFillItself.Instance.bloodTextField.text);
            Assert.Equal("2", TopPanelFillItself.Instance.katanaTextField.text);
            Assert.Equal("1", TopPanelFillItself.Instance.helmetTextField.text);
            Assert.True(MainMenu.Instance.bestFloor.activeSelf);
            Assert.Equal("42", MainMenu.Instance.bestFloorCountLabel.text);
            Assert.True(LocalizationManager.GetIsReady());
        }

        [Fact]
        public void J16_AnEmptyNicknameIsRefusedATypedOneIsKept()
        {
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", 1);
            SPlayerPrefs.Save();
            Driver.Boot();
            Driver.Run("press NickName.OnOkClick");
            Assert.Equal("", GameConstants.Settings.Name);

            Driver.Boot();
            Assert.Contains("NickName", Open());
            Driver.Run("type Bob");
            Driver.Run("press NickName.OnOkClick");
            Assert.Equal("Bob", GameConstants.Settings.Name);
            Assert.DoesNotContain("NickName", Open());

            Driver.Boot();
            Assert.Equal("Bob", GameConstants.Settings.Name);
        }

        [Fact]
        public void J6_BuyingAndChoosingAHeroChangesTheActiveHeroAndItsRecords()
        {
            BootWithSave(("Money", 60000), ("ClimberBestFloor", 12), ("NinjaBestFloor", 30));

            Assert.Equal("pressed HeroHands.Choose", Driver.Run("press HeroHands.Choose Ninja"));
            Assert.Equal(10000, GameConstants.Money);
            Assert.True(GameConstants.isNinjaOrdered);
            Assert.True(GameConstants.Achievements.BuyNinja);
            Assert.Equal(1, GameConstants.ActivePlayer);
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Equal(30, GameConstants.BestFloor);

            Driver.Run("press HeroHands.Choose Builder");
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Contains("PopupOk", Open());
            Assert.Equal(LocalizationManager.GetLocalizedValue("Shop_NotEnoughMoney"), PopupOkWindow.Instance.itsText.text);

            Driver.Boot();
            Assert.Equal("Ninja", GameConstants.Player.ID);
            Assert.Equal("Prefabs/Players/Ninja", GameConstants.Player.Prefab);
            Driver.Run("press HeroHands.Choose Climber");
            Assert.Equal("Climber", GameConstants.Player.ID);
            Assert.Equal(12, GameConstants.BestFloor);
            Assert.Equal(10000, GameConstants.Money);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J17_InfoSettingsShareAndExitOpenTheirWindows()
        {
            BootWithSave();
            Driver.Run("press MainMenu.OpenInfoWindow");
            Driver.Run("press MainMenu.ShowSettings");
            Driver.Run("press MainMenu.ShowShareWindow");
            Assert.Contains("Info", Open());
            Assert.Contains("Settings", Open());
            Assert.Contains("Share", Open());

            Driver.Run("key Escape");
            Assert.Contains("ExitGameWindow", Open());
            Driver.Run("press ExitGameWindow.CloseWindow");
            Assert.DoesNotContain("ExitGameWindow", Open());
            Driver.Run("press MainMenu.CloseAppButtonPressed");
            Driver.Run("press ExitGameWindow.QuitGame");
            Assert.True(Application.isQuitting);
            Application.isQuitting = false;
        }

        [Fact]
        public void TheDailyGiftWaitsADayAfterTheLastOne()
        {
            BootWithSave();
            Assert.True(GameConstants.hasMainMenuGift);

            ToTheTop.SaveLoadData.SetNextDayGiftTime();
            DailyGifts.Instance.UpdateState();
            Assert.False(GameConstants.hasMainMenuGift);
        }

        [Fact]
        public void TheBootObjectIsKeptAcrossScenesAndLoadsOnce()
        {
            BootWithSave(("Money", 5));
            InitializeTTT boot = InitializeTTT.Instance;
            GameConstants.Money = 9;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Driver.Frames(3);

            Assert.Same(boot, InitializeTTT.Instance);
            Assert.Single(Engine.LiveObjects(), g => g.GetComponent<InitializeTTT>() != null);
            Assert.Equal(9, GameConstants.Money);
            Assert.True(MainMenuLoadController.GetState());
        }

        [Fact]
        public void HowToPlayIsRememberedOnceClosedAndSoundsFollowTheSfxSetting()
        {
            BootWithSave();
            HowToPlayWindow window = new GameObject("HowToPlay").AddComponent<HowToPlayWindow>();
            window.window = new GameObject("Window");
            window.window.SetActive(false);
            bool closed = false;
            HowToPlayWindow.Open(() => closed = true);
            Assert.True(window.window.activeSelf);
            window.CloseWindow();
            Assert.True(closed);
            GameConstants.HowToPlayBeenShowed = false;
            ToTheTop.SaveLoadData.LoadHowToPlayBeenShowed();
            Assert.True(GameConstants.HowToPlayBeenShowed);

            Assert.NotNull(InitializeTTT.PlaySound("Sounds/task1"));
            GameConstants.Settings.isSfxOn = false;
            Assert.Null(InitializeTTT.PlaySound("Sounds/task1"));
        }
    }
}
