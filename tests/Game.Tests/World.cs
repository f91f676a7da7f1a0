// Each test starts the game in a fresh folder (save file, challenge and achievement files), through
// the start's own Driver; the game's state is static, so tests run one at a time.
using System;
using System.IO;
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
