// Stand-in for the Unity player loop: the host API the player and tests drive (world, frames, input, sound, logs) and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();    // the world, creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();   // the world's behaviours, creation order
        internal static readonly List<Behaviour> deferred = new List<Behaviour>();     // added while building, woken after
        internal static int building;
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> magic = new Dictionary<(Type, string), MethodInfo>();
        static bool inFrame, quitSent;
        static string persistentPath;

        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PersistentDataPath
        {
            get
            {
                if (persistentPath == null) PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                return persistentPath;
            }
            set
            {
                Directory.CreateDirectory(value);
                persistentPath = value;
                PlayerPrefs.Load(value);
            }
        }

        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        public static bool QuitRequested { get; internal set; }

        public static event Action<string> UrlOpened;

        public static event Action<AudioClip, float> SoundPlayed;

        public static event Action<string, string, LogType> Logged;

        // Raised at the end of Reset, for other stand-ins that keep state of their own (Vungle).
        public static event Action WorldReset;

        public static IEnumerable<GameObject> Roots
        {
            get { return objects.Where(o => o.transform.parent == null).ToArray(); }
        }

        // Drops the whole world without running any script callback.
        public static void Reset()
        {
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                foreach (Component c in o.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            deferred.Clear();
            pendingDestroy.Clear();
            Scheduler.routines.Clear();
            Scheduler.invokes.Clear();
            Resources.cache.Clear();
            building = 0;
            Time.Reset();
            Input.Reset();
            Application.logHandler = null;
            QuitRequested = false;
            quitSent = false;
            WorldReset?.Invoke();
        }

        public static void LoadScene(string viewText) { Views.LoadScene(viewText); }

        public static void Frame(float deltaTime)
        {
            inFrame = true;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.live || b.started || b.destroyed) continue;
                b.started = true;
                Call(b, "Start");
            }
            // FixedUpdate as often as whole fixed steps fit into the game time (none or several a frame).
            while (Time.TakeFixedStep()) RunAll("FixedUpdate");
            RunAll("Update");
            Scheduler.Resume(false);
            Scheduler.RunDueInvokes();
            // OnGUI runs once a frame here. Unity calls it at least twice a frame: once for the
            // layout event and once for each other event, such as repaint.
            RunAll("OnGUI");
            Scheduler.Resume(true);
            while (pendingDestroy.Count > 0)
            {
                Object[] due = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
            inFrame = false;
            if (QuitRequested && !quitSent) SendQuit();
        }

        public static void KeyDown(KeyCode key) { Input.pendingKeys.Add(key); }

        // button: 0 the left button (and touch 0), 1 the right button.
        public static void PointerDown(Vector3 screenPos, int button = 0)
        {
            Input.pointer = screenPos;
            Input.button = button;
            Input.held = true;
            Input.pendingDown = true;
        }

        public static void PointerMove(Vector3 screenPos)
        {
            Input.pendingMove += screenPos - Input.pointer;
            Input.pointer = screenPos;
        }

        public static void PointerUp()
        {
            Input.held = false;
            Input.pendingUp = true;
        }

        // NGUI's UIPlaySound and AudioSource report here; the sound plays only from an active, enabled source.
        public static void PlaySound(AudioClip clip, float volume, Component source)
        {
            // An inactive or disabled source is skipped silently. Unity logs a warning that a
            // disabled audio source cannot play.
            if (!source || !source.gameObject.activeInHierarchy) return;
            if (source is Behaviour b && !b.enabled) return;
            if (clip) SoundPlayed?.Invoke(clip, volume);
        }

        // The 2D physics event: OnTriggerEnter2D on the trigger object's scripts.
        public static void Trigger2D(GameObject trigger, Collider2D other)
        {
            if (!trigger.activeInHierarchy) return;
            foreach (Component c in trigger.components.ToArray())
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnTriggerEnter2D", other);
        }

        // The app going to the background (true) or coming back (false): OnApplicationPause on the live scripts.
        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.live) Call(b, "OnApplicationPause", paused);
        }

        internal static void OpenUrl(string url) { UrlOpened?.Invoke(url); }

        internal static void Log(string message, string stackTrace, LogType type) { Logged?.Invoke(message, stackTrace, type); }

        // Application.Quit, or the host stopping: QuitRequested, then OnApplicationQuit (at the end of a running frame).
        public static void Quit()
        {
            QuitRequested = true;
            if (!inFrame && !quitSent) SendQuit();
        }

        static void SendQuit()
        {
            quitSent = true;
            foreach (Behaviour b in behaviours.ToArray())
                if (b.live) Call(b, "OnApplicationQuit");
        }

        static void RunAll(string method)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.live && b.started) Call(b, method);
        }

        // Brings one behaviour's Awake/OnEnable/OnDisable in line with its object's state.
        internal static void Sync(Behaviour b)
        {
            if (building > 0 || b.destroyed || b.owner.asset) return;
            bool active = b.owner.activeInHierarchy;
            if (!active) Scheduler.routines.RemoveAll(r => ReferenceEquals(r.owner, b));
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool want = b.owner.activeInHierarchy && b.enabledFlag && !b.destroyed;
            if (want && !b.live)
            {
                b.live = true;
                Call(b, "OnEnable");
            }
            else if (!want && b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (building > 0) return;
            foreach (Behaviour b in World.BehavioursUnder(go)) Sync(b);
        }

        internal static void EndBuild()
        {
            if (--building > 0) return;
            Behaviour[] woken = deferred.ToArray();
            deferred.Clear();
            foreach (Behaviour b in woken) Sync(b);
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                List<Behaviour> scripts = World.BehavioursUnder(go);
                foreach (Behaviour b in scripts)
                    if (b.live) { b.live = false; Call(b, "OnDisable"); }
                foreach (Behaviour b in scripts)
                    if (b.awoken) Call(b, "OnDestroy");
                go.transform.SetParentRaw(null);
                MarkDestroyed(go);
                objects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.live) { b.live = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.owner.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) Forget(c);
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            Scheduler.routines.RemoveAll(r => ReferenceEquals(r.owner, c));
            Scheduler.invokes.RemoveAll(p => ReferenceEquals(p.owner, c));
        }

        // Calls a magic method (any access level, most-derived definition) on a script, if it has one.
        internal static void Call(Behaviour b, string name, params object[] args)
        {
            if (!(b is MonoBehaviour mb)) return;
            MethodInfo m = MagicMethod(b.GetType(), name, args.Length);
            if (m == null) return;
            object result = Run(b, m, args);
            if (name == "Start" && result is IEnumerator routine) mb.StartCoroutine(routine);
        }

        // A callback that throws is logged and the frame goes on.
        internal static object Run(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static MethodInfo MagicMethod(Type type, string name, int argCount)
        {
            if (!magic.TryGetValue((type, name), out MethodInfo found))
                magic[(type, name)] = found = Scheduler.FindMethod(type, name, argCount);
            return found;
        }
    }
}
