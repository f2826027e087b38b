// Stand-in for WellFired uSequencer's USSequencer: a cut-scene timeline whose time runs forward while it plays and that stops when it reaches its Duration.
using UnityEngine;

namespace WellFired {
	public class USSequencer : MonoBehaviour {
		public float Duration = 10f;
		float runningTime;
		bool playing;

		public bool IsPlaying { get { return playing; } }

		public float RunningTime {
			get { return runningTime; }
			set { runningTime = Mathf.Clamp(value, 0f, Duration); }
		}

		public void Play() { playing = true; }
		public void Pause() { playing = false; }

		public void Stop() {
			playing = false;
			runningTime = 0f;
		}

		void Update() {
			if (!playing) return;
			runningTime += Time.deltaTime;
			if (runningTime < Duration) return;
			runningTime = Duration;
			playing = false;
		}
	}
}
