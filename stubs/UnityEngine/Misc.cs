// Stand-in for Unity's attributes, KeyCode, LayerMask, Gizmos and other small types the scripts name.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	public enum KeyCode { None = 0, Escape = 27, C = 99, UpArrow = 273, DownArrow = 274, F1 = 282 }

	public struct LayerMask {
		// Unity's built-in layers; a name that is not defined gives -1, as in Unity.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) { return name == "" ? -1 : Array.IndexOf(names, name); }
	}

	public static class Random {
		static readonly System.Random rng = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}

namespace UnityEngine.UI {
	// Stand-in: the scripts import this namespace but use nothing from it.
	internal static class NamespaceMarker { }
}

namespace UnityEngine.Events {
	// Stand-in: the scripts import this namespace but use nothing from it.
	internal static class NamespaceMarker { }
}
