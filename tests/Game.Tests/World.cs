// Each test starts the game in a fresh folder (save file, challenge and achievement files), through
// the start's own Driver; the game's state is static, so tests run one at a time.
using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class World : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "climb-" + Guid.NewGuid().ToString("N"));

        protected World()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Folder);
            // the game's server is this machine's: a closed port unless a test starts the server stand-in
            Environment.SetEnvironmentVariable("GAME_SERVER_ADDR", "http://127.0.0.1:9/api/");
            PlayerPrefs.Reload();
        }

        /// <summary>A save as an earlier start left it (the rules accepted, the name Bob, the given values), then a start.</summary>
        protected static void BootWithSave(params (string key, int value)[] values)
        {
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", 1);
            SPlayerPrefs.SetString("Settings.Name", "Bob");
            foreach (var (key, value) in values)
                SPlayerPrefs.SetInt(key, value);
            SPlayerPrefs.Save();
            Driver.Boot();
        }

        /// <summary>The windows open now.</summary>
        protected static string[] Open()
        {
            return System.Linq.Enumerable.ToArray(Scenes.OpenWindows());
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
