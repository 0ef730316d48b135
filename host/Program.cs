// The start: does the engine player's part. Loads scene Launch, runs frames in real time (60 a second) and reads
// one typed command a line from standard input, each acting at the next frame (see README for the commands).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Filled by the reader thread and emptied by the frame loop in Main. The collection is
    /// thread-safe, so the two need no other lock.
    /// </summary>
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
    /// <summary>
    /// Set by the reader thread once standard input reaches its end. Main then stops after the last
    /// queued command has had its wait.
    /// </summary>
    static bool inputEnded;

    public static int Main(string[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            // Each option takes the next argument as its value, so i is moved past it. --data
            // stores that value as PERSISTENT_DATA_PATH.
            if (args[i] == "--data" && i + 1 < args.Length) Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", args[++i]);
            else if (args[i] == "--set" && i + 1 < args.Length)
            {
                // Splits only at the first '=', so the value may itself contain '='. For example
                // "A=b=c" sets A to "b=c", and "A" alone sets A to the empty string.
                string[] kv = args[++i].Split(new[] { '=' }, 2);
                Environment.SetEnvironmentVariable(kv[0], kv.Length > 1 ? kv[1] : "");
            }
            else { Console.Error.WriteLine("usage: ARGame.exe [--data DIR] [--set NAME=VALUE]..."); return 2; }
        }
        // UTF-8 without a byte-order mark, so the output starts with the first printed character
        // and non-ASCII texts print intact.
        Console.OutputEncoding = new UTF8Encoding(false);
        // Lines are read on a background thread, which does not keep the process alive, so the
        // frame loop never blocks on input. ReadLine returns null at the end of input.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            inputEnded = true;
        }) { IsBackground = true }.Start();

        UnityEngine.SceneManagement.SceneManager.LoadScene("Launch");
        // Two frames run before the clock starts, so the time they take is not counted against the
        // 60-per-second schedule below.
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();
        var clock = Stopwatch.StartNew();
        long frame = 0;
        float waitUntil = 0;
        // The loop ends when a command or the game sets quitRequested. It also ends when input has
        // ended, the queue is empty and the last wait has passed.
        while (!PlayerLoop.quitRequested)
        {
            string command;
            // TryTake does not block. With no command ready the loop still runs a frame, so game
            // time keeps moving during waits.
            if (Time.time >= waitUntil && commands.TryTake(out command))
            {
                // A command acts at the next frame; the next one waits until a scene it loads has started.
                try { waitUntil = Math.Max(Run(command.Trim()), Time.time + 2.5f / 60f); }
                catch (Exception e) { Console.WriteLine("! " + command + ": " + e.Message); }
            }
            else if (inputEnded && commands.Count == 0 && Time.time >= waitUntil) break;
            PlayerLoop.RunFrame();
            frame++;
            // Frame n is due n*1000/60 ms after the start. For example, after frame 60 with 980 ms
            // elapsed it sleeps 20 ms. When behind, it does not sleep, and frames run back to back
            // until they catch up.
            long ahead = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
        return 0;
    }

    /// <summary>Carries out one typed command; returns the game time until which the next one waits.</summary>
    static float Run(string line)
    {
        // Blank lines and lines starting with # do nothing. Returning 0 leaves only Main's short
        // minimum wait.
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        string[] parts = line.Split(new[] { ' ' }, 2);
        string verb = parts[0], rest = parts.Length > 1 ? parts[1] : "";
        // rest keeps the text after the verb as typed, for commands whose argument may hold
        // spaces. words drops empty entries, so extra spaces between arguments are ignored.
        string[] words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (verb)
        {
            case "quit": PlayerLoop.quitRequested = true; break;
            // Seconds are read with the invariant culture, so "0.5" means half a second whatever
            // the system locale. The returned game time holds back the next command.
            case "wait": return Time.time + float.Parse(rest, CultureInfo.InvariantCulture);
            case "screen": Screen(); break;
            case "tap":
                // A word with a dot that names no active object is read as Component.Method, with
                // an optional index. Otherwise the word is an object name.
                if (words[0].Contains(".") && Find(words[0]) == null) TapHandler(words[0], words.Length > 1 ? words[1] : null);
                else Tap(Need(words[0]));
                break;
            case "press": Press(Need(words[0])); break;
            case "release": Release(Need(words[0])); break;
            case "drag":
                {
                    // The target point comes from the second and third words. A Moved touch at
                    // that point follows the pointer drag.
                    var to = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    PointerInput.Drag(Need(words[0]), to);
                    Input.SimulateTouch(to, TouchPhase.Moved);
                    break;
                }
            case "card": Vuforia.TrackableBehaviour.SetCardInView(words[0] == "on"); break;
            case "type":
                {
                    // Splits only once, so the typed text keeps its spaces. onEndEdit is then
                    // invoked with the new text, as if editing had finished.
                    string[] nt = rest.Split(new[] { ' ' }, 2);
                    InputField field = Need(nt[0]).GetComponent<InputField>();
                    field.text = nt.Length > 1 ? nt[1] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                }
            case "key":
                {
                    // Enum.Parse without ignoreCase needs the KeyCode name in its exact case. The
                    // key is down for exactly one frame, between the two SimulateKey calls.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[0]);
                    Input.SimulateKey(key, true);
                    PlayerLoop.RunFrame();
                    Input.SimulateKey(key, false);
                    break;
                }
            case "camera": WebCamTexture.SetImage(rest); break;
            default: Console.WriteLine("! unknown command: " + line); break;
        }
        return 0;
    }

    static GameObject Find(string name)
    {
        // GameObject.Find is tried first. When it returns null, the scan of SceneObjects takes the
        // first active object whose name matches exactly.
        return GameObject.Find(name) ?? PlayerLoop.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && o.name == name);
    }

    static GameObject Need(string name)
    {
        GameObject go = Find(name);
        // Throwing here ends the command. Main prints the message after "! " and goes on to the
        // next line.
        if (go == null) throw new Exception("no active object " + name);
        return go;
    }

    static void Press(GameObject go)
    {
        PointerEventData e = PointerInput.Press(go);
        Input.SimulateTouch(e.position, TouchPhase.Began);
    }

    static void Release(GameObject go)
    {
        Input.SimulateTouch(PointerInput.ScreenPoint(go), TouchPhase.Ended);
        PointerInput.Release(go);
    }

    static void Tap(GameObject go)
    {
        Press(go);
        Release(go);
    }

    /// <summary>`tap Component.Method [ARG]`: taps the active control that the scene wires to that handler.</summary>
    static void TapHandler(string handler, string arg)
    {
        // Splits at the last dot: "Menu.OnPlay" gives type "Menu" and method "OnPlay". The type is
        // compared with the short class name, without namespace.
        string type = handler.Substring(0, handler.LastIndexOf('.')), method = handler.Substring(handler.LastIndexOf('.') + 1);
        var wired = new List<GameObject>();
        foreach (GameObject go in PlayerLoop.SceneObjects().Where(o => o.activeInHierarchy))
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is ButtonEvent && ButtonEventWires((ButtonEvent)c, type, method)) wired.Add(go);
                // Every instance field, public or private, that holds a UnityEvent is checked.
                // Only its persistent listeners, the ones stored with the scene, are compared.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var ev = f.GetValue(c) as UnityEngine.Events.UnityEventBase;
                    if (ev == null) continue;
                    for (int i = 0; i < ev.GetPersistentEventCount(); i++)
                    {
                        UnityEngine.Object target = ev.GetPersistentTarget(i);
                        if (target != null && target.GetType().Name == type && ev.GetPersistentMethodName(i) == method) wired.Add(go);
                    }
                }
            }
        int index;
        // A null or non-numeric arg leaves byIndex false. An index at or past the count falls back
        // to the first control. An object wired several times is listed once per wiring, which
        // shifts the indices.
        bool byIndex = int.TryParse(arg, out index);
        if (wired.Count == 0) throw new Exception("no active control wired to " + handler);
        Tap(wired[byIndex && index < wired.Count ? index : 0]);
    }

    static bool ButtonEventWires(ButtonEvent button, string type, string method)
    {
        // The button names its handlers by string. The static dictionaries on ButtonEvent map
        // those strings to delegates. A match needs both the delegate's method name and its
        // declaring type's short name.
        foreach (FieldInfo f in typeof(ButtonEvent).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            var table = f.GetValue(null) as System.Collections.IDictionary;
            if (table == null) continue;
            foreach (string name in new[] { button.pointerClick, button.pointerDown, button.pointerUp })
            {
                var d = !string.IsNullOrEmpty(name) && table.Contains(name) ? table[name] as Delegate : null;
                if (d != null && d.Method.Name == method && d.Method.DeclaringType.Name == type) return true;
            }
        }
        return false;
    }

    /// <summary>Prints the active objects with their texts, images, values and the actors' positions and HP.</summary>
    static void Screen()
    {
        Console.WriteLine("--- screen " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Only root objects start the walk. Print descends into active children, so each active
        // object prints once, under its parent.
        foreach (GameObject go in PlayerLoop.SceneObjects().Where(o => o.transform.parent == null && o.activeInHierarchy)) Print(go, 0);
        Console.WriteLine("---");
    }

    static void Print(GameObject go, int depth)
    {
        // Two spaces of indent per level of depth show the hierarchy.
        var sb = new StringBuilder(new string(' ', depth * 2) + go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            // Because of the else-if chain, each component adds at most one annotation. Line
            // breaks in a text are written as \n, so each object stays on one output line.
            if (c is Text && ((Text)c).enabled) sb.Append(" text=\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
            else if (c is Image && ((Image)c).enabled)
            {
                var img = (Image)c;
                sb.Append(" image=" + (img.sprite != null ? img.sprite.name : "none"));
                // Image details are printed only where they differ from the defaults: a material
                // other than the UI default, a color other than white, or a fill below 1.
                if (img.material != null && img.material != Graphic.defaultGraphicMaterial) sb.Append(" material=" + img.material.name);
                if (img.color != Color.white) sb.Append(" color=" + img.color);
                if (img.fillAmount < 1) sb.Append(" fill=" + img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            }
            else if (c is Slider) sb.Append(" value=" + ((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture));
            else if (c is InputField) sb.Append(" input=\"" + ((InputField)c).text + "\"");
            else if (c is Actor) sb.Append(" at=" + go.transform.position + " hp=" + (((Actor)c).actorProperties != null ? ((Actor)c).actorProperties.HP.ToString("0.#", CultureInfo.InvariantCulture) : "?"));
        }
        Console.WriteLine(sb.ToString());
        foreach (Transform child in go.transform)
            if (child.gameObject.activeInHierarchy) Print(child.gameObject, depth + 1);
    }
}
