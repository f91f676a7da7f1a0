/*
 * Sets a spread of coins, items, slots, settings, tutorial and statistics values, saves them, and
 * checks the PlayerPrefs file holds stored strings encrypted by SPlayerPrefs. The game data is
 * then reset and the file reloaded before loading, so every asserted value has to come back from
 * disk.
 */
using System.IO;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveLoadTests : World
    {
        [Fact]
        public void WhatARunLeftIsSavedEncryptedAndComesBackFromTheFile()
        {
            Boot();
            GameConstants.Money = 4321;
            GameConstants.AlienBlood = 12;
            GameConstants.Katana = 3;
            GameConstants.KatanaSlot = 4;
            GameConstants.HelmetSlot = 5;
            GameConstants.isEnergyEnabled = true;
            GameConstants.DayGiftMoney = 3000;
            GameConstants.Settings.Name = "Zoe";
            GameConstants.Settings.isSfxOn = false;
            GameConstants.Tutorial.isStep3Complete = true;
            GameConstants.Statistics.GamesCntr = 7;
            GameConstants.BestFloor = 33;
            ToTheTop.SaveLoadData.SaveData();

            // The file is a JSON object from key to encrypted string; the stored text differs from
            // the plain value and decrypts back to it.
            var file = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(PlayerPrefs.FilePath));
            Assert.NotEqual("4321", file["Money"]);
            Assert.Equal("4321", SPlayerPrefs.decrypt(file["Money"]));
            Assert.NotEqual("Zoe", file["Settings.Name"]);
            Assert.Equal("Zoe", SPlayerPrefs.decrypt(file["Settings.Name"]));

            // Resetting clears the values in memory and Reload rereads the file, so no value can
            // pass from leftovers.
            GameConstants.ResetGameData();
            PlayerPrefs.Reload();
            ToTheTop.SaveLoadData.LoadData();
            Assert.Equal(4321, GameConstants.Money);
            Assert.Equal(12, GameConstants.AlienBlood);
            Assert.Equal(3, GameConstants.Katana);
            Assert.Equal(4, GameConstants.KatanaSlot);
            Assert.Equal(5, GameConstants.HelmetSlot);
            Assert.True(GameConstants.isEnergyEnabled);
            Assert.Equal(3000, GameConstants.DayGiftMoney);
            Assert.Equal("Zoe", GameConstants.Settings.Name);
            Assert.False(GameConstants.Settings.isSfxOn);
            Assert.True(GameConstants.Tutorial.isStep3Complete);
            Assert.Equal(7, GameConstants.Statistics.GamesCntr);
            Assert.Equal(33, GameConstants.BestFloor);
        }
    }
}
