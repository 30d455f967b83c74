// Stands in for the Unity engine: Input (keys that the host presses), KeyCode, touches, Screen, Cursor, QualitySettings, SystemInfo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        static string s_PendingString = "";

        public static string inputString { get; private set; } = "";
        public static int touchCount => 0;

        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyOf(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));

        // the engine's key names: "a", "1", "f1", "space", "left shift", "up", "`", ...
        static KeyCode KeyOf(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            switch (n)
            {
                case "`": return KeyCode.BackQuote;
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
            }
            if (n.Length > 1 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
            // Names that Unity accepts but this map lacks, such as "mouse 0" or keypad keys like
            // "[1]", also end up here and throw.
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        /// <summary>Host: the key goes down; GetKeyDown sees it in the next frame, GetKey until KeyUp.</summary>
        public static void SetKeyDown(KeyCode key) { s_PendingDown.Add(key); }

        /// <summary>Host: the key goes up; GetKeyUp sees it in the next frame.</summary>
        public static void SetKeyUp(KeyCode key) { s_PendingUp.Add(key); }

        /// <summary>Host: the characters typed, seen as inputString in the next frame.</summary>
        public static void AddInputString(string text) { s_PendingString += text; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_PendingDown) { s_Down.Add(k); s_Held.Add(k); }
            foreach (KeyCode k in s_PendingUp) { s_Up.Add(k); s_Held.Remove(k); }
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            inputString = s_PendingString;
            s_PendingString = "";
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            s_PendingString = "";
            BeginFrame();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static Resolution[] resolutions => new[] { new Resolution { width = 1920, height = 1080 } };

        /// <summary>
        /// The fullscreen argument is ignored; Unity also switches the window mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;

        // takes the cursor image (a texture) as an engine object, so the core does not depend on the texture module
        public static void SetCursor(Object texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public static class QualitySettings
    {
        static int s_Level = 5;

        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) { s_Level = index; }
        public static int vSyncCount { get; set; } = 1;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
    }

    /// <summary>No graphics device here: a machine with no GPU features.</summary>
    public static class SystemInfo
    {
        public static bool supports3DTextures => false;
        public static bool supports2DArrayTextures => false;
        public static bool supports3DRenderTextures => false;
        public static bool supportsCubemapArrayTextures => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsInstancing => false;
        public static bool supportsSparseTextures => false;
        public static int supportedRenderTargetCount => 0;
        public static int supportsMultisampledTextures => 0;
        public static bool supportsTextureWrapMirrorOnce => false;
        public static bool usesReversedZBuffer => false;
        public static int maxTextureSize => 0;
        public static int maxCubemapSize => 0;
        public static bool supportsImageEffects => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsMotionVectors => false;
        public static int graphicsMemorySize => 0;
        public static bool supportsAsyncCompute => false;
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceVendorID => 0;
        /// <summary>
        /// Here it is a string; in Unity it is a GraphicsDeviceType enum.
        /// </summary>
        public static string graphicsDeviceType => "Null";
        public static bool graphicsUVStartsAtTop => false;
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static int graphicsShaderLevel => 0;
        public static bool graphicsMultiThreaded => false;
        public static bool supportsShadows => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static int graphicsDeviceID => 0;
        public static bool supportsGraphicsFence => false;
    }
}
