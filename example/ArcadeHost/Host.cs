// The host's part of running the arcade plugin, on the stand-ins in stubs/: BepInEx's loading of
// the plugin, Unity's frame loop and IMGUI events, and the player's keys, mouse and gamepad, read
// as one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;
using Event = UnityEngine.Event;

namespace ArcadeHost
{
    /// <summary>A command line that the host cannot carry out.</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    public sealed class Host
    {
        /// <summary>
        /// Each Frame advances the clock by this step, so "wait 60" moves unscaled time forward by
        /// one second.
        /// </summary>
        private const float FrameSeconds = 1f / 60f;
        private readonly TextWriter _output;
        /// <summary>
        /// Replaced by a copy of GUI.Drawn at the end of every Frame; Find and the screen command
        /// read it.
        /// </summary>
        private List<DrawnItem> _screen = new List<DrawnItem>();
        /// <summary>
        /// Persists between commands: click, drag and scroll set it, and Frame stamps it on every
        /// event of every later frame.
        /// </summary>
        private Vector2 _mouse;
        /// <summary>
        /// Set by pad and stick and never cleared by Host, not even by Start, so JoystickNames
        /// reports a gamepad on every frame after the first of those commands.
        /// </summary>
        private bool _gamepad;
        private MonoBehaviour _plugin;

        public Host(TextWriter output) { _output = output; }

        /// <summary>What the last Repaint drew with text, in draw order and screen coordinates.</summary>
        public IReadOnlyList<DrawnItem> Screen => _screen;

        /// <summary>
        /// Loads the plugin as BepInEx does, with gameFolder as the game's folder: the class marked
        /// [BepInPlugin] in REPOArcade.dll goes on a new game object, which runs its Awake.
        /// </summary>
        public void Start(string gameFolder)
        {
            // From here on, any relative path, including those the plugin uses, resolves inside
            // gameFolder.
            Directory.SetCurrentDirectory(gameFolder);
            Directory.CreateDirectory(Paths.ConfigPath);
            // Start can run more than once, so it first clears the objects, clock, GUI focus ids
            // and screen size, which are all static and outlive a previous Start.
            GameObject.All.Clear();
            Time.frameCount = 0;
            Time.unscaledTime = Time.realtimeSinceStartup = Time.unscaledDeltaTime = 0f;
            GUIUtility.hotControl = GUIUtility.keyboardControl = 0;
            UnityEngine.Screen.width = 1280;
            UnityEngine.Screen.height = 800;
            // The DLL comes from the host's own base directory, not from gameFolder; First throws
            // if no type in it carries [BepInPlugin].
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "REPOArcade.dll"));
            Type type = plugin.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            var gameObject = new GameObject(type.FullName);
            MethodInfo add = typeof(GameObject).GetMethod(nameof(GameObject.AddComponent)).MakeGenericMethod(type);
            // Invoke wraps an exception thrown by the plugin's Awake in a
            // TargetInvocationException, so the inner one is rethrown to surface the plugin's own
            // error.
            try { _plugin = (MonoBehaviour)add.Invoke(gameObject, null); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
            // Focus comes before the first Frame, so the plugin sees a focused application on its
            // first Update.
            Focus(true);
            Frame();
        }

        public void Stop()
        {
            // Only the plugin gets OnDestroy; other behaviours are dropped with the objects
            // without it.
            _plugin.SendMessage("OnDestroy");
            GameObject.All.Clear();
        }

        /// <summary>Runs one command; false once it is quit.</summary>
        public bool Execute(string line)
        {
            // A null separator splits on any whitespace, and empty entries are removed.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing and keep the loop running.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            // rest keeps everything after the command word with inner spaces intact, so "click
            // Start Game" searches for "Start Game".
            string command = words[0].ToLowerInvariant(), rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (command)
                {
                    case "quit": return false;
                    case "press": Key(ParseKey(words[1]), 1); break;
                    case "hold": Key(ParseKey(words[1]), Number(words[2])); break;
                    case "type":
                        // All characters go into a single frame as KeyDown events with character
                        // set: "type ab" gives Layout, two KeyDowns, then Repaint.
                        Frame(events: rest.Select(c => new Event { type = EventType.KeyDown, character = c }).ToArray());
                        Frame();
                        break;
                    case "click": case "rclick": Click(Find(rest), command == "rclick" ? 1 : 0); break;
                    case "clickat": case "rclickat": Click(new Vector2(Number(words[1]), Number(words[2])), command == "rclickat" ? 1 : 0); break;
                    case "drag": Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4]))); break;
                    case "scroll":
                        _mouse = new Vector2(Number(words[1]), Number(words[2]));
                        Frame(events: new[] { new Event { type = EventType.ScrollWheel, delta = new Vector2(0f, Number(words[3])) } });
                        Frame();
                        break;
                    // wait 0 runs no frames.
                    case "wait": for (int i = 0; i < Number(words[1]); i++) Frame(); break;
                    case "pad": Pad(words[1].ToUpperInvariant()); break;
                    case "stick":
                        _gamepad = true;
                        // The axes last N frames, and the idle frame after them writes both axes
                        // as zero, which releases the stick.
                        for (int i = 0; i < Number(words[3]); i++) Frame(axes: (float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                        Frame();
                        break;
                    // Any word other than "on" turns focus off.
                    case "focus": Focus(words[1] == "on"); Frame(); break;
                    case "screen": foreach (DrawnItem item in _screen) _output.WriteLine(item); break;
                    default: throw new CommandException("unknown command");
                }
            }
            catch (Exception ex) when (ex is CommandException || ex is FormatException || ex is IndexOutOfRangeException && ex.TargetSite.DeclaringType == typeof(Host))
            {
                // Only the exceptions the filter admits end here: CommandException,
                // FormatException from the number parsers, and IndexOutOfRangeException thrown in
                // Host, as when "hold" lacks its frame count. Other exceptions leave Execute, and
                // frames already run are not undone.
                _output.WriteLine("error: " + line.Trim() + ": " + ex.Message);
            }
            return true;
        }

        private static int Number(string word) => int.Parse(word, CultureInfo.InvariantCulture);

        private static KeyCode ParseKey(string name)
        {
            // Case is ignored, and Enum.TryParse also accepts a numeric string, so "space",
            // "Space" and a number all parse.
            if (!Enum.TryParse(name, true, out KeyCode key)) throw new CommandException("no key named " + name);
            return key;
        }

        private Vector2 Find(string text)
        {
            foreach (DrawnItem item in _screen)
                if (item.Text.Replace('\n', ' ').IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return item.ScreenRect.center;
            throw new CommandException("nothing on the screen reads " + text);
        }

        private void Key(KeyCode key, int frames)
        {
            // Only the first frame reports the key as pressed and sends a KeyDown event; later
            // frames only hold it. "hold Space 3" gives down+held+event, held, held, then an idle
            // frame with nothing.
            for (int i = 0; i < frames; i++)
                Frame(down: i == 0 ? key : KeyCode.None, held: key, events: i == 0 ? new[] { new Event { type = EventType.KeyDown, keyCode = key } } : null);
            Frame();
        }

        private void Click(Vector2 at, int button)
        {
            _mouse = at;
            // Press and release fall in separate frames, followed by an idle frame, so the plugin
            // sees the button go down in one frame and up in the next.
            Frame(events: new[] { new Event { type = EventType.MouseDown, button = button } });
            Frame(events: new[] { new Event { type = EventType.MouseUp, button = button } });
            Frame();
        }

        private void Drag(Vector2 from, Vector2 to)
        {
            _mouse = from;
            Frame(events: new[] { new Event { type = EventType.MouseDown } });
            // Six equal steps: dragging from (0,0) to (60,0) reports 10, 20, 30, 40, 50 and 60.
            for (int step = 1; step <= 6; step++)
            {
                _mouse = Vector2.Lerp(from, to, step / 6f);
                Frame(events: new[] { new Event { type = EventType.MouseDrag } });
            }
            Frame(events: new[] { new Event { type = EventType.MouseUp } });
            Frame();
        }

        private void Pad(string button)
        {
            // Input is upper-cased, so "a" and "start" work; a pad press gives only Input keys for
            // Update and no IMGUI event.
            KeyCode key = button == "A" ? KeyCode.JoystickButton0 : button == "B" ? KeyCode.JoystickButton1 : button == "START" ? KeyCode.JoystickButton7 : throw new CommandException("no pad button " + button);
            _gamepad = true;
            Frame(down: key, held: key);
            Frame();
        }

        private void Focus(bool on)
        {
            Application.isFocused = on;
            foreach (MonoBehaviour behaviour in Behaviours()) behaviour.SendMessage("OnApplicationFocus", on);
        }

        /// <summary>
        /// ToList takes a snapshot, so components added or disabled while messages are sent do not
        /// break the loop; Frame calls this again for each pass.
        /// </summary>
        private static List<MonoBehaviour> Behaviours() =>
            GameObject.All.SelectMany(g => g.Components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        /// <summary>
        /// One frame of Unity's loop (each input command ends with an idle one, so that the screen
        /// shows its outcome) at 60 frames a second: time and input advance, every enabled
        /// behaviour gets Update, then OnGUI once for Layout, once for each input event, and once
        /// for Repaint, with Event.current set.
        /// </summary>
        private void Frame(KeyCode down = KeyCode.None, KeyCode held = KeyCode.None, Event[] events = null, (float h, float v) axes = default)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameSeconds;
            Time.unscaledTime += FrameSeconds;
            Time.realtimeSinceStartup = Time.unscaledTime;
            Input.ResetInputAxes();
            if (down != KeyCode.None) Input.KeysDown.Add(down);
            if (held != KeyCode.None) Input.KeysHeld.Add(held);
            // Written on every frame, so any frame without axes sets both to zero.
            Input.Axes["Horizontal"] = axes.h;
            Input.Axes["Vertical"] = axes.v;
            Input.JoystickNames = _gamepad ? new[] { "Gamepad" } : new string[0];
            foreach (MonoBehaviour behaviour in Behaviours()) behaviour.SendMessage("Update");

            // Pass order is Layout, then the input events in order, then Repaint; a click's first
            // frame runs Layout, MouseDown, Repaint.
            var all = new List<Event> { new Event { type = EventType.Layout } };
            if (events != null) all.AddRange(events);
            all.Add(new Event { type = EventType.Repaint });
            foreach (Event e in all)
            {
                Event.current = e;
                e.screenMousePosition = _mouse;
                // Drawn is cleared only when Repaint starts, so Screen keeps just what the Repaint
                // pass drew.
                if (e.type == EventType.Repaint) GUI.Drawn.Clear();
                foreach (MonoBehaviour behaviour in Behaviours())
                {
                    GUI.BeginPass();
                    behaviour.SendMessage("OnGUI");
                }
            }
            // A copy, so later clears of GUI.Drawn leave Screen unchanged.
            _screen = new List<DrawnItem>(GUI.Drawn);
            Event.current = null;
        }
    }
}
