// Stand-in for the engine's Input: the Player feeds the pointer (mouse and its touch) and keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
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
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Vector3 pendingPosition;
        static readonly bool[] pendingButtons = new bool[3];
        static readonly List<KeyCode> pendingTaps = new List<KeyCode>();

        static Vector3 position;
        static Vector3 previousPosition;
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] previousButtons = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();

        static Input()
        {
            EngineLoop.BeforeFrame += BeginFrame;
        }

        // ---- the Player's feed (takes effect at the next frame) ----

        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            pendingPosition = screenPosition;
            pendingButtons[0] = pressed;
        }

        // Down for one frame, up the next.
        public static void PressKey(KeyCode key) { pendingTaps.Add(key); }

        internal static void Reset()
        {
            pendingPosition = position = previousPosition = Vector3.zero;
            for (int i = 0; i < buttons.Length; i++) pendingButtons[i] = buttons[i] = previousButtons[i] = false;
            pendingTaps.Clear();
            keys.Clear();
            previousKeys.Clear();
        }

        static void BeginFrame(float deltaTime)
        {
            previousPosition = position;
            position = pendingPosition;
            for (int i = 0; i < buttons.Length; i++)
            {
                previousButtons[i] = buttons[i];
                buttons[i] = pendingButtons[i];
            }
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            keys.Clear();
            keys.UnionWith(pendingTaps);
            pendingTaps.Clear();
        }

        // ---- what the game reads ----

        public static Vector3 mousePosition { get { return position; } }

        public static bool GetMouseButton(int button) { return buttons[button]; }

        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }

        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }

        // The first button is the finger, as on the device.
        public static int touchCount { get { return buttons[0] || previousButtons[0] ? 1 : 0; } }

        /// <summary>
        /// The index is ignored in this stub, so any index gives the pointer's touch; Unity throws
        /// for an index at or past touchCount.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended
                : position != previousPosition ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = position, phase = phase };
        }
    }
}
