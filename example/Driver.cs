// The player's hands: runs frames, holds or releases the screen, presses keys and the public
// handlers that the scenes' buttons would call, and prints the game's state.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// Run parses a text command and dispatches to the helpers below. The helpers that act on the
    /// game run frames themselves, so each reply already reflects the effect.
    /// </summary>
    public static class Driver
    {
        public const string Help = "commands: frames N | hold left|right | release | swipe | key NAME | press COMPONENT.METHOD [ARG] | click PATH | type TEXT | field N TEXT | state | log [N] | quit";

        /// <summary>Starts the game as the player would: scenes registered, "MainMenu" loaded, a second of frames run.</summary>
        public static void Boot()
        {
            Engine.Reset();
            Input.Clear();
            PlayerPrefs.Reload();
            // The server address is overridden only when the variable is set and non-empty;
            // otherwise GameConstants.SERVER_ADDR keeps its value.
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_ADDR");
            if (!string.IsNullOrEmpty(server))
                GameConstants.SERVER_ADDR = server;
            Scenes.Register();
            SceneManager.LoadScene("MainMenu");
            Frames(50);
        }

        /// <summary>Quits as the player does: the objects are destroyed (OnDisable saves) and the prefs are written.</summary>
        public static void Quit()
        {
            Application.Quit();
        }

        public static void Frames(int count)
        {
            Engine.RunFrames(count);
        }

        public static void Hold(bool left)
        {
            // Puts the pointer at a quarter or three quarters of the width, half the height; on an
            // 800x600 screen, left gives (200, 300) and right gives (600, 300).
            Input.mousePosition = new Vector3(left ? Screen.width * 0.25f : Screen.width * 0.75f, Screen.height * 0.5f, 0f);
            // Mouse0 stays down until Release. Hold runs no frame itself; Run's "hold" case adds
            // one.
            Input.SetKey(KeyCode.Mouse0, true);
        }

        public static void Release()
        {
            Input.SetKey(KeyCode.Mouse0, false);
        }

        /// <summary>Swipes up: a touch that begins low and ends high over a few frames.</summary>
        public static void Swipe()
        {
            // The touch starts at 30% of the height and moves 20% per frame: on a 1000-high
            // screen, y is 300, then 500, then 700.
            Vector2 from = new Vector2(Screen.width / 2f, Screen.height * 0.3f);
            Input.touches.Add(new Touch { phase = TouchPhase.Began, position = from });
            Frames(1);
            // Overwrites the touch that the Add above placed at index 0, changing its phase and
            // position.
            Input.touches[0] = new Touch { phase = TouchPhase.Moved, position = from + new Vector2(0f, Screen.height * 0.2f) };
            Frames(1);
            Input.touches[0] = new Touch { phase = TouchPhase.Ended, position = from + new Vector2(0f, Screen.height * 0.4f) };
            Frames(1);
            // Emptying the list afterwards means later frames see no touch at all.
            Input.touches.Clear();
        }

        /// <summary>Presses a key for one frame.</summary>
        public static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Frames(1);
            // The release gets its own frame so a key-up is seen; Key spends two frames in all.
            Input.SetKey(key, false);
            Frames(1);
        }

        /// <summary>Calls the public handler a button would call: on the first active component of that type.</summary>
        public static string Press(string component, string method, string arg = null)
        {
            // Only objects active in the hierarchy are searched, and the first enabled
            // MonoBehaviour whose short type name matches wins, in LiveObjects order.
            MonoBehaviour target = Engine.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<MonoBehaviour>())
                .FirstOrDefault(c => c.GetType().Name == component && c.enabled);
            if (target == null)
                return "no active " + component;
            int given = arg == null ? 0 : 1;
            // Takes the first public method with that name that can take the given argument count
            // with every remaining parameter optional. For example, with arg "5", Foo(int n, bool
            // b = false) matches but Foo() does not.
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= given && x.GetParameters().Skip(given).All(p => p.IsOptional));
            if (m == null)
                return "no handler " + component + "." + method;
            // The one string argument is converted to the first parameter's type ("5" becomes 5
            // for an int); the other slots get their defaults. A failed conversion throws out of
            // Press and reaches Run's catch.
            object[] args = m.GetParameters().Select((p, i) => i < given ? Convert.ChangeType(arg, p.ParameterType) : p.DefaultValue).ToArray();
            try
            {
                // Static handlers are invoked with no instance.
                object result = m.Invoke(m.IsStatic ? null : target, args);
                // A handler that returns an IEnumerator is started as a coroutine on the target,
                // as a button wired to it would do.
                if (result is System.Collections.IEnumerator routine)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                // Only exceptions raised inside the handler land here, reported by their inner
                // message, and no frames run.
                return "error: " + e.InnerException.Message;
            }
            // Two frames let the handler's effects play out before the reply.
            Frames(2);
            return "pressed " + component + "." + method;
        }

        /// <summary>Clicks the shown, enabled, interactable button whose object path ends with <paramref name="path"/>
        /// (e.g. "Sword/BuyButton", "ConfirmationWindow/Yes", "PopupOk/Ok"): what a tap on it does.</summary>
        public static string Click(string path)
        {
            // Matching on "/" + path means "Yes" finds ".../ConfirmationWindow/Yes" but not
            // ".../NotYes"; the object must also pass ExtensionCloseable.IsShown.
            UnityEngine.UI.Button button = Engine.LiveObjects().Where(g => ExtensionCloseable.IsShown(g) && PathOf(g.transform).EndsWith("/" + path))
                .Select(g => g.GetComponent<UnityEngine.UI.Button>()).FirstOrDefault(b => b != null && b.enabled && b.interactable);
            if (button == null)
                return "no shown button " + path;
            // onClick is invoked directly, without pointer events.
            button.onClick.Invoke();
            Frames(2);
            return "clicked " + path;
        }

        static string PathOf(Transform t)
        {
            // Recurses to the root, so the path always starts with "/", for example
            // "/PopupOkWindow/PopupOk/Ok".
            return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>Types into the first (or the <paramref name="index"/>-th, from 1) active InputField.</summary>
        public static string TypeText(string text, int index = 1)
        {
            // Counts only active objects that have an InputField; index 2 skips the first one. An
            // index of 0 or less skips none and acts as 1.
            UnityEngine.UI.InputField field = Engine.LiveObjects().Where(g => g.activeInHierarchy)
                .Select(g => g.GetComponent<UnityEngine.UI.InputField>()).Where(f => f != null).Skip(index - 1).FirstOrDefault();
            if (field == null)
                return "no active InputField";
            // Sets the text without running a frame, so nothing reacts until the next Frames.
            field.text = text;
            return "typed '" + text + "'";
        }

        public static string State()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("scene " + SceneManager.GetActiveScene().name + ", frame " + Time.frameCount);
            s.AppendLine("money " + GameConstants.Money + ", blood " + GameConstants.AlienBlood + ", katana " + GameConstants.Katana + "/" + GameConstants.KatanaSlot
                + ", helmet " + GameConstants.Helmet + "/" + GameConstants.HelmetSlot + ", energy " + GameConstants.Energy + "/" + GameConstants.EnergySlot);
            s.AppendLine("floor " + GameConstants.MaxFloor + ", best floor " + GameConstants.BestFloor + ", score " + GameConstants.LastScore + ", best score " + GameConstants.BestScore
                + ", level " + GameConstants.Level + " (xp " + GameConstants.Experience + ")");
            s.AppendLine("hero " + GameConstants.Player.ID + ", name '" + GameConstants.Settings.Name + "', tutorial " + (GameConstants.Tutorial.isComplete ? "complete" : "not complete")
                + (GameConstants.isGameOver ? ", game over" : ""));
            // Printed only while the menu instance exists and MainMenuLoadController.GetState() is
            // true, so the stored values can be compared with what the top panel shows.
            if (MainMenu.Instance != null && MainMenuLoadController.GetState())
                s.AppendLine("menu shows: money " + TopPanelFillItself.Instance.moneyTextField.text + ", blood " + TopPanelFillItself.Instance.bloodTextField.text
                    + ", katana " + TopPanelFillItself.Instance.katanaTextField.text + ", helmet " + TopPanelFillItself.Instance.helmetTextField.text
                    + ", energy " + TopPanelFillItself.Instance.energyTextField.text + ", best floor " + (MainMenu.Instance.bestFloor.activeSelf ? MainMenu.Instance.bestFloorCountLabel.text : "-"));
            Leaderboard board = UnityEngine.Object.FindObjectOfType<Leaderboard>();
            // Rows are listed only while the menu's leaderboard panel reports Opened, in the order
            // GetComponentsInChildren returns them.
            if (board != null && MainMenu.Instance != null && MainMenu.Instance.leaderboardAppearable.Opened)
                s.AppendLine("leaderboard: " + string.Join(", ", board.contentPanel.GetComponentsInChildren<LeaderBoardItem>().Select(r => r.Number.text + ". " + r.Name.text + " " + r.Floor.text)));
            s.Append("open: " + string.Join(", ", Scenes.OpenWindows()));
            return s.ToString();
        }

        public static string Run(string line)
        {
            // Removing empty entries lets repeated spaces act as one separator.
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return Help;
            try
            {
                switch (w[0])
                {
                    case "frames":
                    case "f":
                        // "f" is an alias. With no count one frame runs, and the reply is the full
                        // State.
                        Frames(w.Length > 1 ? int.Parse(w[1]) : 1);
                        return State();
                    case "hold":
                        // Any argument other than exactly "right", including none, holds left.
                        Hold(w.Length < 2 || w[1] != "right");
                        Frames(1);
                        return "holding " + (w.Length < 2 || w[1] != "right" ? "left" : "right");
                    case "release":
                        Release();
                        Frames(1);
                        return "released";
                    case "swipe":
                        Swipe();
                        return "swiped up";
                    case "key":
                        // The key name is parsed case-insensitively, so "key space" gives
                        // KeyCode.Space. A missing or unknown name throws into the catch below.
                        Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                        return "key " + w[1];
                    case "press":
                        string[] cm = w[1].Split('.');
                        // Only the first two dot-separated parts are used; the words after the
                        // command are joined back into a single argument.
                        return Press(cm[0], cm[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
                    case "click":
                        return Click(string.Join(" ", w.Skip(1)));
                    case "type":
                        // Reads the trimmed raw line after "type", so spacing inside the text is
                        // kept as typed, unlike the split words used elsewhere.
                        return TypeText(line.Trim().Substring(4).Trim());
                    case "field":
                        // "field 2 hello world" types "hello world" into the second active
                        // InputField.
                        return TypeText(string.Join(" ", w.Skip(2)), int.Parse(w[1]));
                    case "state":
                        return State();
                    case "log":
                        int n = w.Length > 1 ? int.Parse(w[1]) : 10;
                        // Returns the last n log lines, ten by default; an n larger than the count
                        // returns them all.
                        return string.Join("\n", UnityEngine.Debug.Lines.Skip(Math.Max(0, UnityEngine.Debug.Lines.Count - n)));
                    default:
                        return Help;
                }
            }
            catch (Exception e)
            {
                // Any parse, index or lookup failure comes back as text followed by the help, so
                // one bad command does not stop the session.
                return "error: " + e.Message + "\n" + Help;
            }
        }
    }
}
