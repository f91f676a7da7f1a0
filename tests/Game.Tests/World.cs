// Each test starts the game in a fresh folder (save file, challenge and achievement files), through
// the start's own Driver; the game's state is static, so tests run one at a time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class World : IDisposable
    {
        /// <summary>
        /// A new folder for each test, so no save or challenge file is shared.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "climb-" + Guid.NewGuid().ToString("N"));

        protected World()
        {
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            // The files land in the test's folder whether the game uses the current directory or
            // GAME_DATA_DIR.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Folder);
            // the game's server is this machine's: a closed port unless a test starts the server stand-in
            Environment.SetEnvironmentVariable("GAME_SERVER_ADDR", "http://127.0.0.1:9/api/");
            // PlayerPrefs reads the new folder's file, which is empty at first.
            PlayerPrefs.Reload();
        }

        /// <summary>A save as an earlier start left it (the rules accepted, the name Bob, the given values), then a start.</summary>
        protected static void BootWithSave(params (string key, int value)[] values)
        {
            // Rules already accepted and a name already given. Bob is the name the leaderboard
            // expects.
            SPlayerPrefs.SetInt("GameRules.gameRulesBeenAccepted", 1);
            SPlayerPrefs.SetString("Settings.Name", "Bob");
            foreach (var (key, value) in values)
                SPlayerPrefs.SetInt(key, value);
            SPlayerPrefs.Save();
            Boot();
        }

        /// <summary>A start of the game, as a new process would make it: the last one's objects gone (saving as they go),
        /// the game's static state new.</summary>
        protected static void Boot()
        {
            // Old objects go, saving as they go, before the statics they use are cleared.
            Engine.Reset();
            ResetGameStatics();
            Driver.Boot();
        }

        /// <summary>A new start is a new process: every static field of the game's own classes gets its first value again.</summary>
        static void ResetGameStatics()
        {
            // Open generic types are skipped, as are types whose names hold '<'.
            foreach (Type type in typeof(MainMenu).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<")))
            {
                // Constants and readonly fields keep their values. Every other static field goes
                // back to its default before the static constructor runs again.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (type.TypeInitializer == null)
                    continue;
                // ConstructorInfo.Invoke does not run a static constructor twice; a call from IL does
                DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, type.TypeInitializer);
                il.Emit(OpCodes.Ret);
                ((Action)rerun.CreateDelegate(typeof(Action)))();
            }
        }

        /// <summary>The windows open now.</summary>
        protected static string[] Open()
        {
            return Scenes.OpenWindows().ToArray();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            // The current directory is left first, since it cannot be deleted while in use.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try
            {
                // A file still held open leaves the folder behind in the temp directory.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
