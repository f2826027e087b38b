// Stand-in for UnityEngine.Object: names, destroyed-equals-null, Destroy, Find and Instantiate (deep copy of a GameObject tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }
		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o) { Engine.ScheduleDestroy(o); }
		public static void DestroyObject(Object o) { Engine.ScheduleDestroy(o); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in Engine.FindAll(type)) return o;
			return null;
		}
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = Engine.FindAll(type);
			Array a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		public static Object Instantiate(Object original) {
			Transform t = original is GameObject g ? g.transform : (original as Component)?.transform;
			return t != null ? Instantiate(original, t.position, t.rotation) : Cloner.CopyAsset(original);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return Cloner.CopyAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Cloner.Clone(go, map, position, rotation);
			return (Object)map[original];
		}
	}

	// Deep copy of a GameObject tree; fields that point into the original tree are pointed at the copies.
	static class Cloner {
		/// <summary>
		/// Instantiate sends every Object that is neither a GameObject nor a Component here, and
		/// only a Material gets its property tables copied; any other asset gets a shallow member
		/// copy whose reference fields, arrays and lists included, are shared with the original,
		/// unlike Unity, which copies serialized fields.
		/// </summary>
		internal static Object CopyAsset(Object original) {
			Object copy = original is Material m ? new Material(m) : (Object)MemberwiseCopy(original);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// The copy is placed at the scene root and wakes up (when active) already at its given pose.
		internal static void Clone(GameObject original, Dictionary<object, object> map, Vector3 position, Quaternion rotation) {
			GameObject root = CopyTree(original, map, null);
			root.name = original.name + "(Clone)";
			root.transform.localPosition = position;
			root.transform.localRotation = rotation;
			root.transform.localScale = original.transform.lossyScale;
			foreach (object copy in new List<object>(map.Values))
				if (copy is Component c && !(c is Transform)) RemapFields(c, map, new HashSet<object>(ReferenceEqualityComparer.Instance));
			Engine.Refresh(root);
		}

		static GameObject CopyTree(GameObject o, Dictionary<object, object> map, Transform parent) {
			GameObject g = new GameObject(o.name);
			g.tag = o.tag;
			g.layer = o.layer;
			g.activeFlag = o.activeFlag;
			map[o] = g;
			Transform t = g.transform, ot = o.transform;
			map[ot] = t;
			t.localPosition = ot.localPosition;
			t.localRotation = ot.localRotation;
			t.localScale = ot.localScale;
			if (parent != null) { t.parentT = parent; parent.children.Add(t); }
			foreach (Component c in o.components) {
				if (c is Transform) continue;
				Component copy = c.CloneComponent();
				copy.go = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in ot.children) CopyTree(child.gameObject, map, t);
			return g;
		}

		static void RemapFields(object target, Dictionary<object, object> map, HashSet<object> seen) {
			if (!seen.Add(target)) return;
			for (Type t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsPlain(f.FieldType)) continue;
					object v = f.GetValue(target);
					object nv = Remap(v, map, seen);
					if (!ReferenceEquals(v, nv) || f.FieldType.IsValueType) f.SetValue(target, nv);
				}
		}

		static object Remap(object v, Dictionary<object, object> map, HashSet<object> seen) {
			if (v == null) return null;
			if (map.TryGetValue(v, out object copy)) return copy;
			if (v is Object || v is Delegate || v is string) return v;
			Type t = v.GetType();
			if (v is Array a) {
				Array na = (Array)a.Clone();
				map[v] = na;
				if (!IsPlain(t.GetElementType()))
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map, seen), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(Remap(e, map, seen));
				return nl;
			}
			if (t.IsValueType) {
				if (!IsPlain(t)) RemapFields(v, map, seen);
				return v;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"))) {
				object nc = MemberwiseCopy(v);
				map[v] = nc;
				RemapFields(nc, map, seen);
				return nc;
			}
			return v;
		}

		static bool IsPlain(Type t) {
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && (t.Namespace == "UnityEngine" || t.Namespace != null && t.Namespace.StartsWith("System"));
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		internal static object MemberwiseCopy(object o) { return memberwiseClone.Invoke(o, null); }
	}
}
