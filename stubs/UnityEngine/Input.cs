// Stand-in for Unity's Input: state that the host sets; keys, mouse buttons and touches last one frame, axes until changed.
// A mouse button is down in the frame it is first held and up in the frame after it was last held.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<int> buttons = new HashSet<int>();
		static readonly HashSet<int> lastButtons = new HashSet<int>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButton(int button) { return buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttons.Contains(button) && !lastButtons.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return !buttons.Contains(button) && lastButtons.Contains(button); }
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

		public static void SetKey(KeyCode key) { keys.Add(key); }
		public static void SetMouseButton(int button) { buttons.Add(button); }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void EndFrame() {
			lastButtons.Clear();
			lastButtons.UnionWith(buttons);
			keys.Clear(); buttons.Clear(); touches.Clear();
		}

		internal static void Clear() { EndFrame(); lastButtons.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
	}
}
