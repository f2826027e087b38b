// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions; the engine steps them (see Engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only StartCoroutine taking an IEnumerator is offered; Unity's MonoBehaviour also has
	/// StopCoroutine, Invoke and a string overload.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, enableCalled;
		internal override Component CloneComponent() {
			MonoBehaviour c = (MonoBehaviour)base.CloneComponent();
			c.awoken = c.started = c.enableCalled = false;
			return c;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal bool done;
		internal int lastFrame = -1;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
