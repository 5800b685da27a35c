// The start: a console host for the game. It loads the boot scene (the part of the game that a Unity
// scene held: GameMain, ParticleManager, UI Root/UI_Common, UI Root/UI_Login), runs frames and turns
// each input line into what a person does (README, "Run").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Each Player resets the engine and loads its own scene. Main drives one Player in real time from
/// console lines. A Player built with realTime false runs its frames back to back with a fixed
/// step.
/// </summary>
public class Player
{
    /// <summary>
    /// Scene text for EngineHost.LoadScene. A line of the form "path: Component, ..." puts
    /// components on the object at that path. A line of the form "path.Component.field = value"
    /// sets a field to another object's path or to a literal. A line starting with "-" or holding
    /// only a path names an object by itself.
    /// </summary>
    const string GameScene =
        "GameMain/SoundManager: SoundManager\n" +
        "GameMain.GameMain.soundManager = GameMain/SoundManager\n" +
        "GameMain.GameMain._UIRoot = UI Root\n" +
        "ParticleManager: ParticleManager\n" +
        "UI Root/UI_Common: UI_Common\n" +
        "-UI Root/UI_Common/Dialog\n" +
        "UI Root/UI_Common.UI_Common.GlobalTweenScale = UI Root/UI_Common/GlobalTweenscale\n" +
        "UI Root/UI_Login: UI_Login, FileDataLoader\n" +
        "UI Root/UI_Login.UI_Login._common = UI Root/UI_Common\n" +
        "UI Root/UI_Login/CreateUser/Lan/0\nUI Root/UI_Login/CreateUser/Lan/1\nUI Root/UI_Login/CreateUser/Lan/2\n" +
        "UI Root/UI_Login/CreateUser/Lan/3\nUI Root/UI_Login/CreateUser/Lan/4\n" +
        "GameMain.GameMain.Version = \"1.0\"\n" +
        "GameMain.GameMain.BuildVersion = 1\n" +
        "GameMain: GameMain\n";

    // The ground a viewer spawns its effects on when a tap's ray hits it: the whole screen.
    const string ViewerGround = "Plane @360,640,0: BoxCollider\nPlane.BoxCollider.size = 720,1280,0\n";

    /// <summary>
    /// One frame at 30 frames a second is about 0.0333 s. It is the dt of every frame outside real
    /// time, and the per-frame sleep in real time, where the cast to int makes it 33 ms.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    readonly bool realTime;
    /// <summary>
    /// Holds the object that a "press" by path went down on, so "release" can send it
    /// UICamera.Release. It is null after a coordinate press, a right-button press or a release.
    /// </summary>
    GameObject pressed;

    /// <summary>Loads the scene ("GameMain", or a viewer: "TestMain", "ParticleViewr") into a new world.</summary>
    public Player(string server, string dataDir, string scene = "GameMain", bool realTime = false)
    {
        this.realTime = realTime;
        // Reset runs before anything else, so the scene loads into a new world.
        EngineHost.Reset();
        // CreateDirectory does nothing when the folder exists. The stored path is made absolute,
        // so files under it don't depend on the current directory.
        Directory.CreateDirectory(dataDir);
        EngineHost.PersistentDataPath = Path.GetFullPath(dataDir);
        // A null server becomes an empty base, so request URLs are just the request path.
        CorutineInstance.Inst.Server = server ?? string.Empty;
        // Any other scene name loads an object of that name with a component of that name, plus
        // the ViewerGround plane. For example, "TestMain" gives "TestMain: TestMain\n" followed by
        // the plane lines.
        EngineHost.LoadScene(scene == "GameMain" ? GameScene : scene + ": " + scene + "\n" + ViewerGround);
    }

    public static int Main(string[] args)
    {
        string server = null, data = "player-data", scene = "GameMain";
        // Arguments are read in pairs, and an unknown flag's value is skipped. A trailing flag
        // with no value is ignored. For example, ["--data", "d", "--scene"] sets data to "d" and
        // leaves scene as "GameMain".
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--scene") scene = args[i + 1];
        }
        // This is set before the Player is built, so code that runs while the scene loads already
        // sees the language.
        EngineHost.SystemLanguage = Language(CultureInfo.CurrentUICulture);
        EngineHost.SoundPlayed += (clip, volume) => Console.WriteLine("sound " + clip.name + " volume " + volume.ToString(CultureInfo.InvariantCulture));
        EngineHost.UrlOpened += url => Console.WriteLine("open " + url);
        Player player = new Player(server, data, scene, realTime: true);
        // The reader thread blocks in ReadLine and hands each line over through this queue, so all
        // engine calls stay on the main thread.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // The thread is a background thread, so it doesn't keep the process alive once Main
        // returns while it is still blocked on input.
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            // Marking the queue complete at end of input lets IsCompleted turn true once the
            // queued lines have run, which ends the loop.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        string line;
        while (!EngineHost.QuitRequested && !lines.IsCompleted)
        {
            // With no line waiting, Step(0) still runs one frame, and its sleep paces the idle
            // loop at about 30 frames a second.
            if (lines.TryTake(out line))
            {
                if (!player.Do(line)) break;
            }
            else player.Step(0);
        }
        EngineHost.Quit();
        return 0;
    }

    /// <summary>The device language, as a phone reports the language it is set to (LANG here).</summary>
    static SystemLanguage Language(CultureInfo culture)
    {
        // The loop walks from the specific culture through its parents until it reaches the
        // invariant culture, whose name is empty. For example, "en-US" goes to "en" and gives
        // English, while "fr-FR" goes to "fr" and then "" and gives Unknown.
        for (; culture.Name != string.Empty; culture = culture.Parent)
        {
            switch (culture.Name)
            {
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "zh-Hans": return SystemLanguage.ChineseSimplified;
                case "zh-Hant": return SystemLanguage.ChineseTraditional;
                case "en": return SystemLanguage.English;
            }
        }
        return SystemLanguage.Unknown;
    }

    /// <summary>Runs frames for the given seconds: in real time for the console, else at once.</summary>
    public void Step(float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        float done = 0f;
        // The do loop runs at least one frame, even for zero seconds.
        do
        {
            float dt = FrameTime;
            if (realTime)
            {
                Thread.Sleep((int)(FrameTime * 1000));
                // dt is the time actually elapsed beyond the frames already counted, so a sleep
                // that overruns is folded into dt rather than lost. If the first sleep takes 0.040
                // s, dt is 0.040.
                dt = (float)clock.Elapsed.TotalSeconds - done;
            }
            EngineHost.Frame(dt);
            done += dt;
        } while (done < seconds && !EngineHost.QuitRequested);
    }

    /// <summary>Carries out one input line; false when it asks to quit.</summary>
    public bool Do(string line)
    {
        List<string> a = Split(line);
        // A blank line returns before the trailing Step, so it runs no frame.
        if (a.Count == 0) return true;
        switch (a[0])
        {
            case "click":
                // "click path" taps the object. "click path Method [argPath]" calls the named
                // handler directly, with the found object as its argument.
                GameObject go = Find(a[1]);
                // A handler that throws is logged and the game goes on, as a frame's callbacks do.
                try
                {
                    if (a.Count == 2) UICamera.Tap(go);
                    else Call(go, a[2], a.Count > 3 ? Find(a[3]) : null);
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
                break;
            case "press":
                Vector3 pos;
                // A trailing "right" selects button 1 and is removed, so "press 100 200 right" is
                // then parsed like a left press at 100, 200.
                int button = a[a.Count - 1] == "right" ? 1 : 0;
                if (button == 1) a.RemoveAt(a.Count - 1);
                // Two numbers are screen coordinates. Anything else is an object path, and the
                // press goes down at that object's position.
                if (a.Count == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.x))
                {
                    pos = new Vector3(pos.x, Num(a[2]), 0);
                    pressed = null;
                }
                else
                {
                    pressed = Find(a[1]);
                    pos = pressed.transform.position;
                }
                EngineHost.PointerDown(pos, button);
                // A right press never gets UICamera.Press, and it leaves nothing for "release" to
                // send Release to.
                if (button == 1) pressed = null;
                if (pressed != null) UICamera.Press(pressed);
                break;
            case "move":
                EngineHost.PointerMove(new Vector3(Num(a[1]), Num(a[2]), 0));
                break;
            case "release":
                EngineHost.PointerUp();
                if (pressed != null) UICamera.Release(pressed);
                pressed = null;
                break;
            case "slide":
                UISlider slider = Find(a[1]).GetComponent<UISlider>();
                slider.value = Num(a[2]);
                // Setting the value doesn't run the slider's onChange delegates here, so they are
                // run explicitly.
                EventDelegate.Execute(slider.onChange);
                break;
            case "type":
                // "type path" with no text clears the input.
                Find(a[1]).GetComponent<UIInput>().value = a.Count > 2 ? a[2] : string.Empty;
                break;
            case "key":
                // This takes a KeyCode member name, as in "key Escape". An unknown name throws.
                EngineHost.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                break;
            case "wait":
                Step(Num(a[1]));
                break;
            case "contact":
                // The first object receives the trigger, and the second supplies the Collider2D.
                EngineHost.Trigger2D(Find(a[1]), Find(a[2]).GetComponent<Collider2D>());
                break;
            case "pause":
            case "resume":
                EngineHost.ApplicationPause(a[0] == "pause");
                break;
            case "show":
                Console.Write(Show(a.Count > 1 ? a[1] : "UI Root"));
                break;
            case "quit":
                // This returns before the trailing Step, so no frame runs after "quit".
                return false;
            default:
                // An unknown command is echoed with "? " in front, and a frame still runs.
                Console.WriteLine("? " + line);
                break;
        }
        // Every handled command is followed by at least one frame, so its effects are processed
        // before the next line is read.
        Step(0);
        return true;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever LANG is. Text that isn't a number
    /// throws.
    /// </summary>
    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Find(string path) { return GameObject.Find(path); }

    /// <summary>Calls the public handler of that name on a component of go, as a prefab's button would.</summary>
    static void Call(GameObject go, string method, GameObject arg)
    {
        // The first component with a public instance method of that name handles the call, and the
        // rest are not searched.
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null) continue;
            // A one-parameter method receives arg, which may be null. Any other method is invoked
            // with no arguments.
            m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null);
            return;
        }
        Console.WriteLine("no handler " + method + " on " + go.name);
    }

    /// <summary>The screen as text: each active object under path with its widget state.</summary>
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        Write(GameObject.Find(path).transform, 0, sb);
        return sb.ToString();
    }

    static void Write(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object returns before its children are written, so its whole subtree is left
        // out.
        if (!t.gameObject.activeSelf) return;
        sb.Append(' ', depth * 2).Append(t.name);
        Vector3 e = t.localEulerAngles;
        // Rotation is printed only when nonzero, with at most one decimal, so 90 prints "90" and
        // 45.57 prints "45.6".
        if (!e.Equals(Vector3.zero)) sb.Append(FormattableString.Invariant($" [rotation {e.x:0.#} {e.y:0.#} {e.z:0.#}]"));
        foreach (Component c in t.GetComponents<Component>())
        {
            if (c is UILabel) sb.Append(" [label \"").Append(((UILabel)c).text).Append("\"]");
            else if (c is UISprite) sb.Append(" [sprite ").Append(((UISprite)c).spriteName).Append(']');
            else if (c is UISlider) sb.Append(" [slider ").Append(((UISlider)c).value.ToString(CultureInfo.InvariantCulture)).Append(']');
            else if (c is UIInput) sb.Append(" [input \"").Append(((UIInput)c).value).Append("\"]");
            // Colour is added only for labels and sprites that aren't white, right after that
            // component's own entry.
            if ((c is UILabel || c is UISprite) && !((UIWidget)c).color.Equals(Color.white))
            {
                Color col = ((UIWidget)c).color;
                // The channels are written as RGBA hex. For example, (1, 0.5, 0, 1) gives FF, 80,
                // 00 and FF, so "FF8000FF", because 127.5 rounds half-to-even to 128.
                sb.Append(" [color ").Append(Hex(col.r)).Append(Hex(col.g)).Append(Hex(col.b)).Append(Hex(col.a)).Append(']');
            }
        }
        sb.Append('\n');
        // Children are written in transform order, indented two spaces per level.
        for (int i = 0; i < t.childCount; i++) Write(t.GetChild(i), depth + 1, sb);
    }

    static string Hex(float channel) { return ((int)Math.Round(Math.Clamp(channel, 0f, 1f) * 255)).ToString("X2"); }

    static List<string> Split(string line)
    {
        List<string> parts = new List<string>();
        StringBuilder cur = null;
        bool quoted = false;
        // Spaces split words only outside quotes, and the quotes themselves are dropped. So `type
        // Name "a b"` gives ["type", "Name", "a b"], and `""` gives one empty argument. Runs of
        // spaces give no empty parts.
        foreach (char c in line.Trim())
        {
            if (c == '"') { quoted = !quoted; cur = cur ?? new StringBuilder(); }
            else if (c == ' ' && !quoted) { if (cur != null) parts.Add(cur.ToString()); cur = null; }
            else (cur = cur ?? new StringBuilder()).Append(c);
        }
        if (cur != null) parts.Add(cur.ToString());
        return parts;
    }
}
