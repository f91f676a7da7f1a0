// Stand-in for Unity's runtime services: simulated Time, Input set by the start, a fixed portrait
// Screen, Application (its system language is the process's culture, which LANG sets), Debug (kept in a
// log the start can print), yield instructions, attributes, Random, SystemInfo, Handheld and the
// Android bridge (answers nothing, as off-device).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float unscaledTime;
        public static float unscaledDeltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;
        public static float timeScale = 1f;
        public static int frameCount;

        /// <summary>
        /// Gives the raw deltaTime, unlike Unity, which smooths it over frames.
        /// </summary>
        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None,
        Escape,
        Space,
        A,
        D,
        W,
        UpArrow,
        LeftArrow,
        RightArrow,
        Mouse0
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input as the start sets it: keys held, keys pressed this frame, the mouse and touches.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedNext = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static readonly List<Touch> touches = new List<Touch>();

        /// <summary>Presses (or releases) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && !held.Contains(key))
                pressedNext.Add(key);
            if (down)
                held.Add(key);
            else
                held.Remove(key);
        }

        internal static void BeginFrame()
        {
            pressed.Clear();
            pressed.UnionWith(pressedNext);
            pressedNext.Clear();
        }

        public static void Clear()
        {
            held.Clear();
            pressed.Clear();
            pressedNext.Clear();
            touches.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable values, unlike Unity, whose read-only size comes from the real display.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        WindowsPlayer,
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum SystemLanguage
    {
        English,
        Russian,
        Unknown
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string version = "1.0";
        public static string identifier = "com.belvatra.climbordie";
        public static SystemLanguage systemLanguage = Enum.TryParse(System.Globalization.CultureInfo.GetCultureInfo(
            System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName).EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
        public static bool isQuitting;

        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? System.IO.Directory.GetCurrentDirectory(); }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, unlike Unity, which opens it.
            Debug.Log("OpenURL " + url);
        }

        /// <summary>Ends the game as Unity's player does: every object is disabled and destroyed, then the prefs are saved.</summary>
        public static void Quit()
        {
            isQuitting = true;
            Engine.DestroyAll();
            PlayerPrefs.Save();
        }
    }

    public static class Debug
    {
        public static readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Keeps only the newest 500 lines in memory, unlike Unity, which writes to the console and
        /// player log.
        /// </summary>
        static void Write(string kind, object message)
        {
            string line = kind + message;
            Lines.Add(line);
            if (Lines.Count > 500)
                Lines.RemoveAt(0);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogError(object message)
        {
            Write("error: ", message);
        }

        public static void LogException(Exception e)
        {
            Write("exception: ", e);
        }
    }

    public static class SystemInfo
    {
        public static float batteryLevel = -1f;
        public static string deviceModel = "stand-in";
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static string processorType = "stand-in";
        public static int processorCount = Environment.ProcessorCount;
        public static int processorFrequency = 0;
        public static int systemMemorySize = 0;
        public static int graphicsMemorySize = 0;
        public static string graphicsDeviceName = "none";
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing, unlike Unity, which vibrates the device.
        /// </summary>
        public static void Vibrate()
        {
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until - 1e-5f; }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned, unlike Unity's float Range,
            // which includes max.
            return min + (float)rng.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }
    }

    /// <summary>Off-device bridge to Android's Java classes: calls answer the type's default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string method, params object[] args)
        {
            return default(T);
        }

        public T GetStatic<T>(string field)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
