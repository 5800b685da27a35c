// Stand-in for Unity's Input, Time, Screen, Camera and Physics: input and time set by EngineHost, a 720x1280 screen mapped one to one onto the world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public struct Touch
    {
        internal Touch(Vector2 position)
        {
            fingerId = 0;
            this.position = position;
        }

        public int fingerId { get; }

        public Vector2 position { get; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Vector3 pointer, pendingMove;
        internal static int button;
        internal static bool held, pendingDown, pendingUp;
        static bool down, up;
        static Vector3 moved;

        // Edges the host reported since the last frame hold for this frame only.
        internal static void BeginFrame()
        {
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            down = pendingDown;
            up = pendingUp;
            pendingDown = pendingUp = false;
            moved = pendingMove;
            pendingMove = Vector3.zero;
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            keysDown.Clear();
            pointer = pendingMove = moved = Vector3.zero;
            button = 0;
            held = pendingDown = pendingUp = down = up = false;
        }

        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }

        public static bool GetKeyDown(string name) { return keysDown.Contains(KeyByName(name)); }

        /// <summary>
        /// Only the button of the last PointerDown is tracked, so pressing the right button while
        /// the left is held makes GetMouseButton(0) false. Unity tracks each button on its own.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == button && held; }

        public static bool GetMouseButtonDown(int b) { return b == button && down; }

        public static bool GetMouseButtonUp(int b) { return b == button && up; }

        public static Vector3 mousePosition { get { return pointer; } }

        /// <summary>
        /// There is at most one touch, with fingerId 0, and it comes from button 0. Unity reports
        /// each finger on a touch screen and no touches from a mouse.
        /// </summary>
        public static int touchCount { get { return held && button == 0 ? 1 : 0; } }

        public static Touch GetTouch(int i)
        {
            if (i < 0 || i >= touchCount) throw new ArgumentException("Index out of bounds.");
            return new Touch(new Vector2(pointer.x, pointer.y));
        }

        // "Mouse X"/"Mouse Y": the pointer's move this frame at the input manager's default sensitivity 0.1; no other axis has input.
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return moved.x * 0.1f;
            if (axisName == "Mouse Y") return moved.y * 0.1f;
            return 0f;
        }

        // Unity's key names: "a".."z", "0".."9", "up", "down", "left", "right", "escape", "f1".. and so on.
        static KeyCode KeyByName(string name)
        {
            string n = name.ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": return KeyCode.Return;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
            }
            if (n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get { return 0.02f; } }

        static int fixedSteps;

        // One fixed step when the next one is due by the game time (a millisecond's float rounding forgiven).
        internal static bool TakeFixedStep()
        {
            // There is no cap like Unity's Time.maximumDeltaTime: after a one-second frame, all 50
            // owed steps of 0.02 run in that frame.
            if ((fixedSteps + 1) * fixedDeltaTime > time + 0.001f) return false;
            fixedSteps++;
            return true;
        }

        internal static void Advance(float dt)
        {
            // The host's value is taken as given. Unity clamps deltaTime to Time.maximumDeltaTime.
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset() { deltaTime = time = 0f; frameCount = fixedSteps = 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here. Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }

        public static int height { get { return 1280; } }
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The scene object "Main Camera", made on first use.
        public static Camera main
        {
            get
            {
                // Unity returns the first enabled camera tagged MainCamera, or null if there is
                // none, and never creates one.
                if (mainCamera) return mainCamera;
                GameObject go = World.Root("Main Camera");
                mainCamera = go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
                return mainCamera;
            }
        }

        /// <summary>
        /// Both conversions return the point unchanged. Unity projects through the camera's
        /// position and size.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }

        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }

        public Ray ScreenPointToRay(Vector3 p) { return new Ray(new Vector3(p.x, p.y, -10000f), new Vector3(0f, 0f, 1f)); }
    }

    public struct Ray
    {
        internal Vector3 origin, direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }

        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        // Not simulated: the ray (along +z) hits the nearest active BoxCollider whose box (position ± size/2) holds its x and y.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // ray.direction is never read. Unity casts along the direction the ray gives.
            hitInfo = default(RaycastHit);
            BoxCollider best = null;
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.components.OfType<BoxCollider>())
                {
                    Vector3 c = box.transform.position;
                    bool inside = Math.Abs(ray.origin.x - c.x) <= box.size.x / 2 && Math.Abs(ray.origin.y - c.y) <= box.size.y / 2;
                    if (inside && c.z >= ray.origin.z && (best == null || c.z < best.transform.position.z)) best = box;
                }
            }
            if (best == null) return false;
            hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, best.transform.position.z);
            hitInfo.transform = best.transform;
            return true;
        }
    }
}
