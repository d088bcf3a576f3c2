// Stand-in for UnityEngine's legacy Input (the Unity engine is not here): the host says which keys
// are held and what the axes read for the next frame (EngineHost.Hold/SetAxis/SetMousePosition);
// the scripts read them by Unity's key names or KeyCode. It also sends OnMouseUpAsButton to the
// collider the mouse was pressed and released over, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// KeyCode lists only a few keys, and their numbers differ from Unity's.
    /// </summary>
    public enum KeyCode
    {
        None,
        O,
        P,
        UpArrow,
        DownArrow,
        F1,
        F2,
        F3,
        F4
    }

    public static class Input
    {
        private static readonly HashSet<string> nextHeld = new HashSet<string>();
        private static HashSet<string> held = new HashSet<string>();
        private static HashSet<string> previousHeld = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Vector3 currentMousePosition;
        private static GameObject mouseDownObject;

        public static Vector3 mousePosition
        {
            get { return currentMousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0, GetAxis("Mouse ScrollWheel")); }
        }

        public static bool GetKey(string name)
        {
            // An unknown key name gives false here, unlike Unity, which throws an
            // ArgumentException.
            return held.Contains(name);
        }

        public static bool GetKeyDown(string name)
        {
            return held.Contains(name) && !previousHeld.Contains(name);
        }

        internal static bool GetKeyUp(string name)
        {
            return !held.Contains(name) && previousHeld.Contains(name);
        }

        public static bool GetKey(KeyCode key)
        {
            return GetKey(KeyName(key));
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetKeyDown(KeyName(key));
        }

        public static float GetAxis(string axisName)
        {
            // An axis that was never set reads 0 here, whereas Unity throws an ArgumentException.
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        private static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.UpArrow:
                    return "up";
                case KeyCode.DownArrow:
                    return "down";
                default:
                    return key.ToString().ToLowerInvariant();
            }
        }

        internal static void SetHeld(string[] keys)
        {
            nextHeld.Clear();
            foreach (string key in keys)
            {
                nextHeld.Add(key);
            }
        }

        internal static void SetAxis(string axis, float value)
        {
            axes[axis] = value;
        }

        internal static void SetMousePosition(Vector3 position)
        {
            currentMousePosition = position;
        }

        internal static void NextFrame()
        {
            previousHeld = held;
            held = new HashSet<string>(nextHeld);
        }

        internal static void ResetState()
        {
            nextHeld.Clear();
            held = new HashSet<string>();
            previousHeld = new HashSet<string>();
            axes.Clear();
            currentMousePosition = Vector3.zero;
            mouseDownObject = null;
        }

        internal static void SendMouseEvents()
        {
            if (GetKeyDown("mouse 0"))
            {
                mouseDownObject = ObjectUnderMouse();
            }
            else if (GetKeyUp("mouse 0"))
            {
                GameObject released = ObjectUnderMouse();
                if (released != null && released == mouseDownObject)
                {
                    // Only OnMouseUpAsButton is sent here, unlike Unity, which also sends
                    // OnMouseDown, OnMouseUp, OnMouseDrag, OnMouseEnter, OnMouseOver and
                    // OnMouseExit.
                    EngineHost.SendToObject(released, "OnMouseUpAsButton", null);
                }
                mouseDownObject = null;
            }
        }

        private static GameObject ObjectUnderMouse()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return null;
            }
            return Physics.Raycast(camera.ScreenPointToRay(currentMousePosition), out RaycastHit hit) ? hit.collider.gameObject : null;
        }
    }
}
