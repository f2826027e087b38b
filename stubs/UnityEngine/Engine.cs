// Stand-in for Unity's player loop: the frame that the host calls, script lifecycle by reflection, coroutines, destroys, level loads; also Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroys = new List<Object>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
		internal static int pendingLevel = -1;
		static int building;
		static float fixedAccumulator;

		public static IReadOnlyList<GameObject> Objects { get { return objects; } }
		/// <summary>
		/// Exceptions thrown by script methods are kept here as well as logged, for the host to
		/// check; Unity only logs them.
		/// </summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>
		/// Levels are build actions that the host registers by index, not scene files from the
		/// build settings as in Unity.
		/// </summary>
		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		// Objects made inside build wake up (Awake, OnEnable) only when it returns, as a loaded scene does.
		public static void Build(Action build) {
			building++;
			try { build(); } finally { building--; }
			if (building == 0) foreach (GameObject g in objects.ToArray()) if (g.transform.parentT == null) Refresh(g);
		}

		public static void Frame(float dt) {
			Time.BeginFrame(dt);
			RunStarts();
			float frameDelta = Time.deltaTime;
			fixedAccumulator += frameDelta;
			// Fixed steps have no cap: a dt of one second with the default 0.02 step runs
			// FixedUpdate about 50 times in one frame, where Unity stops at Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				foreach (Rigidbody rb in FindAll(typeof(Rigidbody))) rb.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			RunStarts();
			CallAll("Update");
			StepCoroutines(false);
			CallAll("LateUpdate");
			StepCoroutines(true);
			Object[] due = pendingDestroys.ToArray();
			pendingDestroys.Clear();
			foreach (Object o in due) DestroyNow(o);
			if (pendingLevel >= 0) LoadLevelNow();
			Input.EndFrame();
		}

		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) MarkDestroyed(g);
			objects.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			pendingLevel = -1;
			fixedAccumulator = 0f;
			building = 0;
			Errors.Clear();
			Resources.Clear();
			Input.Clear();
			Time.Reset();
			PlayerPrefs.Forget();
			Application.Reset();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
		}

		static void MarkDestroyed(GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
		}

		static void LoadLevelNow() {
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parentT == null && !g.keep) DestroyNow(g);
			Application.loadedLevel = level;
			if (scenes.TryGetValue(level, out Action build)) Build(build);
			else Debug.LogError("Level " + level + " is not registered");
		}

		internal static void Report(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// --- lifecycle ---
		internal static void Refresh(GameObject g) {
			if (building > 0 || g.asset || g.destroyed) return;
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
			foreach (Transform child in g.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb) {
			if (building > 0 || mb.destroyed || mb.go.asset) return;
			if (mb.go.activeInHierarchy && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			bool live = !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;
			if (live && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
			else if (!live && mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
			if (!mb.go.activeInHierarchy) StopCoroutines(mb, c => true);
		}

		static bool IsLive(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && !mb.go.asset && mb.go.activeInHierarchy; }

		static List<MonoBehaviour> LiveBehaviours() {
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && IsLive(mb)) l.Add(mb);
			return l;
		}

		internal static void Broadcast(string method) {
			foreach (MonoBehaviour mb in LiveBehaviours()) if (IsLive(mb)) Call(mb, method);
		}

		static void RunStarts() {
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (!mb.started && IsLive(mb)) { mb.started = true; Call(mb, "Start"); }
		}

		static void CallAll(string method) {
			foreach (MonoBehaviour mb in LiveBehaviours()) {
				if (!IsLive(mb)) continue;
				if (!mb.started) { mb.started = true; Call(mb, "Start"); if (!IsLive(mb)) continue; }
				Call(mb, method);
			}
		}

		static void Call(MonoBehaviour mb, string method) {
			Type type = mb.GetType();
			if (!lifecycle.TryGetValue((type, method), out MethodInfo m)) {
				m = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				lifecycle[(type, method)] = m;
			}
			if (m == null) return;
			try {
				object r = m.Invoke(mb, null);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			} catch (Exception e) { Report(e); }
		}

		internal static MethodInfo FindMethod(Type type, string name, bool withArgument) {
			MethodInfo best = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == (withArgument ? 1 : 0)) return m;
					if (n <= 1 && best == null) best = m;
				}
			return best;
		}

		internal static bool Deliver(MonoBehaviour mb, string name, object value) {
			MethodInfo m = FindMethod(mb.GetType(), name, value != null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			try {
				object r = m.Invoke(mb, args);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			} catch (Exception e) { Report(e); }
			return true;
		}

		internal static List<Object> FindAll(Type type) {
			List<Object> l = new List<Object>();
			foreach (GameObject g in objects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) l.Add(g);
				foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			}
			return l;
		}

		// --- destroying ---
		internal static void ScheduleDestroy(Object o) {
			if (o != null) pendingDestroys.Add(o);
		}

		internal static void DestroyNow(Object o) {
			if (o == null) return;
			if (o is GameObject g) {
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				objects.Remove(g);
				g.destroyed = true;
				g.transform.destroyed = true;
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) {
					if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			} else o.destroyed = true;
		}

		internal static void MakeAsset(GameObject g) {
			g.asset = true;
			objects.Remove(g);
			foreach (Transform child in g.transform.children) MakeAsset(child.gameObject);
		}

		// --- coroutines ---
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner, lastFrame = Time.frameCount };
			co.routines.Push(routine);
			if (!owner.go.activeInHierarchy || owner.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Step(co, false, true);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) {
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner == (object)owner && match(co)) { co.done = true; coroutines.Remove(co); }
		}

		static void StepCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (!co.done && (co.owner.destroyed || !co.owner.go.activeInHierarchy)) co.done = true;
				if (co.done) { coroutines.Remove(co); continue; }
				if (!endOfFrame) {
					if (co.lastFrame == Time.frameCount) continue;
					co.lastFrame = Time.frameCount;
				}
				Step(co, endOfFrame, false);
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame) {
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt;
			if (w is Coroutine c) return c.done;
			// Any other yielded object, such as a web request or an async load, resumes on the
			// next frame; Unity would wait until it finished.
			return true;
		}

		static void Step(Coroutine co, bool endOfFrame, bool immediate) {
			while (!co.done) {
				if (!immediate && !Ready(co, endOfFrame)) return;
				immediate = false;
				IEnumerator top = co.routines.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Report(e); co.done = true; break; }
				if (co.done) break;
				if (!more) {
					co.routines.Pop();
					if (co.routines.Count == 0) co.done = true;
					immediate = true;
					continue;
				}
				co.wait = top.Current;
				if (co.wait is IEnumerator inner) { co.routines.Push(inner); co.wait = null; immediate = true; continue; }
				if (co.wait is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
				return;
			}
			coroutines.Remove(co);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float dt) {
			frameCount++;
			// Real time advances by the host's dt rather than by the wall clock as in Unity, so it
			// stands still while no frames are run.
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void Reset() {
			deltaTime = time = realtimeSinceStartup = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogWarning(object message, Object context) { Log(message); }
		/// <summary>
		/// Warnings and errors print as plain lines, the same as Log; Unity marks each with its
		/// level.
		/// </summary>
		public static void LogError(object message) { Log(message); }
		public static void LogError(object message, Object context) { Log(message); }
		/// <summary>
		/// The drawing calls do nothing here; Unity shows the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
