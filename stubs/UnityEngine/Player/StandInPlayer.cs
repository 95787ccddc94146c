// The stand-in player (in place of a Unity player build): runs the frame loop in real time and takes
// typed commands from standard input (screen, click, type, key, drag, mouse, wait, quit), printing
// "[ok]" or "[error] msg" after each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class StandInPlayer
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrame;

        // Runs the game: --data DIR (default .player) holds PlayerPrefs; commands come from stdin,
        // end of input quits. Returns the exit code.
        public static int Run(string[] args, Action buildScene)
        {
            string data = ".player";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            Start(data, buildScene);
            BlockingCollection<string> commands = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.Add(null);
            });
            reader.IsBackground = true;
            reader.Start();
            while (!Application.quitRequested)
            {
                Tick();
                if (!commands.TryTake(out string cmd))
                {
                    continue;
                }
                if (cmd == null)
                {
                    Application.Quit();
                }
                else if (cmd.Trim().Length > 0)
                {
                    Console.Out.WriteLine(Execute(cmd));
                    Console.Out.Flush();
                }
            }
            PlayerLoop.SendQuit();
            return 0;
        }

        // In-process start (tests): sets the data folder and builds the scene.
        public static void Start(string dataDir, Action buildScene)
        {
            Application.SetDataPath(dataDir);
            try
            {
                buildScene();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Waits for the next frame slot (Application.targetFrameRate, else 30 per second) and runs one frame.
        public static void Tick()
        {
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            double now = clock.Elapsed.TotalSeconds;
            if (nextFrame > now)
            {
                Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
            }
            nextFrame = Math.Max(nextFrame, now) + 1.0 / fps;
            PlayerLoop.RunFrame();
        }

        // Runs frames for that many seconds of real time.
        public static void Wait(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end && !Application.quitRequested)
            {
                Tick();
            }
        }

        // Handles one command line; returns its output, ending with "[ok]" or "[error] msg".
        public static string Execute(string command)
        {
            StringBuilder output = new StringBuilder();
            try
            {
                List<string> words = Split(command);
                string verb = words.Count > 0 ? words[0] : "";
                switch (verb)
                {
                    case "screen":
                        PrintScreen(output);
                        break;
                    case "click":
                        Click(Resolve(Arg(words, 1)));
                        break;
                    case "type":
                        TypeText(Resolve(Arg(words, 1)), string.Join(" ", words.GetRange(2, Math.Max(0, words.Count - 2))));
                        break;
                    case "key":
                        KeyCode key;
                        if (!Enum.TryParse(Arg(words, 1), true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || char.IsDigit(Arg(words, 1)[0]))
                        {
                            throw new ArgumentException("unknown key " + Arg(words, 1));
                        }
                        Input.Press(key);
                        Tick();
                        Tick();
                        break;
                    case "drag":
                        Drag(Resolve(Arg(words, 1)), Number(Arg(words, 2)), Number(Arg(words, 3)));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(Arg(words, 1)), Number(Arg(words, 2)), 0f);
                        break;
                    case "wait":
                        Wait(Number(Arg(words, 1)));
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        throw new ArgumentException("unknown command " + verb);
                }
                output.Append("[ok]");
            }
            catch (Exception e)
            {
                output.Append("[error] " + e.Message);
            }
            return output.ToString();
        }

        // Words split on spaces; "double quotes" keep a name with spaces together.
        static List<string> Split(string line)
        {
            List<string> res = new List<string>();
            int i = 0;
            line = line.Trim();
            while (i < line.Length)
            {
                if (line[i] == ' ')
                {
                    i++;
                    continue;
                }
                int end;
                if (line[i] == '"' && (end = line.IndexOf('"', i + 1)) > i)
                {
                    res.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                end = line.IndexOf(' ', i);
                end = end < 0 ? line.Length : end;
                res.Add(line.Substring(i, end - i));
                i = end;
            }
            return res;
        }

        static string Arg(List<string> words, int i)
        {
            if (i >= words.Count)
            {
                throw new ArgumentException("missing argument");
            }
            return words[i];
        }

        static float Number(string s)
        {
            if (!float.TryParse(s, NumberStyles.Float, inv, out float f))
            {
                throw new ArgumentException("not a number: " + s);
            }
            return f;
        }

        // The first active object, in hierarchy order, whose name is NAME or whose path ends with NAME.
        static GameObject Resolve(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                throw new ArgumentException("no active object " + name);
            }
            return go;
        }

        static bool UnderCanvas(GameObject go)
        {
            return go.GetComponentInParent<Canvas>(true) != null;
        }

        static string OneLine(string s)
        {
            return s.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
        }

        static void PrintScreen(StringBuilder output)
        {
            List<GameObject> all = Scene.AllObjects();
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy || !UnderCanvas(go))
                {
                    continue;
                }
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    output.Append(Scene.PathOf(go)).Append(": ").Append(OneLine(text.text)).Append('\n');
                }
            }
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy || UnderCanvas(go))
                {
                    continue;
                }
                Renderer r = go.GetComponent<Renderer>();
                if (r != null && r.enabled)
                {
                    TextMesh tm = go.GetComponent<TextMesh>();
                    Vector3 p = go.transform.position;
                    output.Append("world ").Append(Scene.PathOf(go)).Append(" (").Append(p.x.ToString("F1", inv)).Append(", ")
                        .Append(p.y.ToString("F1", inv)).Append("): ").Append(OneLine(tm != null ? tm.text ?? "" : "")).Append('\n');
                }
            }
        }

        // Screen position of an object: a UI object's world position is its pixel position on an
        // overlay canvas; otherwise the camera projects it.
        static Vector2 ScreenPoint(GameObject go)
        {
            Vector3 p = go.transform.position;
            Canvas canvas = go.GetComponentInParent<Canvas>(true);
            Camera cam = canvas != null ? (canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera) : Camera.main;
            if (cam != null)
            {
                p = cam.WorldToScreenPoint(p);
            }
            return new Vector2(p.x, p.y);
        }

        // The first object from go up through its parents with an active, enabled handler of type T.
        static List<T> Handlers<T>(GameObject go, out GameObject owner) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                List<T> found = new List<T>();
                foreach (Component c in t.gameObject.components)
                {
                    if (c is T h && c.enabledState && !c.destroyed)
                    {
                        found.Add(h);
                    }
                }
                if (found.Count > 0)
                {
                    owner = t.gameObject;
                    return found;
                }
            }
            owner = null;
            return new List<T>();
        }

        static PointerEventData Pointer(Vector2 pos, Vector2 pressPosition, Vector2 delta, GameObject pointerPress)
        {
            PointerEventData e = new PointerEventData(EventSystem.current);
            e.position = pos;
            e.pressPosition = pressPosition;
            e.delta = delta;
            e.pointerPress = pointerPress;
            e.clickCount = 1;
            e.clickTime = Time.unscaledTime;
            e.eligibleForClick = true;
            return e;
        }

        // Pointer down, then the click (a Button's onClick through its OnPointerClick), as a tap does.
        static void Click(GameObject go)
        {
            Vector2 pos = ScreenPoint(go);
            List<IPointerDownHandler> downs = Handlers<IPointerDownHandler>(go, out GameObject downObj);
            List<IPointerClickHandler> clicks = Handlers<IPointerClickHandler>(go, out GameObject clickObj);
            if (downs.Count == 0 && clicks.Count == 0)
            {
                throw new ArgumentException("nothing to click on " + go.name);
            }
            Selectable sel = clickObj != null ? clickObj.GetComponent<Selectable>() : null;
            if (sel != null && !sel.IsInteractable())
            {
                throw new ArgumentException(go.name + " is not interactable");
            }
            // No OnPointerUp is sent between the down handlers and the click handlers here, unlike
            // Unity's input modules, which raise pointer up on release before the click, so
            // handlers that act on pointer up never run under this command.
            foreach (IPointerDownHandler h in downs)
            {
                Guard(() => h.OnPointerDown(Pointer(pos, pos, Vector2.zero, downObj)));
            }
            foreach (IPointerClickHandler h in clicks)
            {
                Guard(() => h.OnPointerClick(Pointer(pos, pos, Vector2.zero, clickObj)));
            }
        }

        static void TypeText(GameObject go, string text)
        {
            InputField field = go.GetComponent<InputField>();
            if (field == null)
            {
                throw new ArgumentException(go.name + " has no InputField");
            }
            Guard(() => field.text = text);
            Guard(() => field.onEndEdit.Invoke(field.text));
        }

        // Pointer down, begin-drag, drag in 5 steps (one per frame), end-drag.
        static void Drag(GameObject go, float dx, float dy)
        {
            Vector2 start = ScreenPoint(go);
            List<IBeginDragHandler> begins = Handlers<IBeginDragHandler>(go, out GameObject beginObj);
            List<IDragHandler> drags = Handlers<IDragHandler>(go, out GameObject dragObj);
            List<IEndDragHandler> ends = Handlers<IEndDragHandler>(go, out GameObject endObj);
            if (drags.Count == 0 && begins.Count == 0 && ends.Count == 0)
            {
                throw new ArgumentException("nothing to drag on " + go.name);
            }
            // No IInitializePotentialDragHandler runs on press and no drag threshold is checked:
            // begin-drag fires at once, even for a zero offset, whereas Unity's input modules
            // start a drag only after the pointer moves past EventSystem.pixelDragThreshold when
            // the threshold is in use.
            foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(go, out GameObject downObj))
            {
                Guard(() => h.OnPointerDown(Pointer(start, start, Vector2.zero, downObj)));
            }
            foreach (IBeginDragHandler h in begins)
            {
                Guard(() => h.OnBeginDrag(Pointer(start, start, Vector2.zero, beginObj)));
            }
            const int steps = 5;
            Vector2 step = new Vector2(dx / steps, dy / steps);
            Vector2 pos = start;
            for (int i = 1; i <= steps; i++)
            {
                Tick();
                pos = new Vector2(start.x + dx * i / steps, start.y + dy * i / steps);
                foreach (IDragHandler h in drags)
                {
                    Guard(() => h.OnDrag(Pointer(pos, start, step, dragObj)));
                }
            }
            // The drag ends without an OnPointerUp, which Unity's input modules send on release
            // along with the end-drag.
            foreach (IEndDragHandler h in ends)
            {
                Guard(() => h.OnEndDrag(Pointer(pos, start, Vector2.zero, endObj)));
            }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
