// Stand-in for Unity's audio: AudioSource, AudioClip and AudioListener hold what the scripts set; Play sets isPlaying.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public int timeSamples;
		bool playing;
		float startedAt;
		// Playing until stopped, or until a clip with a length has run out (unless looping).
		public bool isPlaying { get { return playing && (loop || clip.length <= 0f || Time.realtimeSinceStartup - startedAt < clip.length); } }
		public void Play() { playing = clip != null; startedAt = Time.realtimeSinceStartup; }
		public void PlayScheduled(double time) { Play(); startedAt = (float)time; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}

	public static class AudioListener {
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public static class AudioSettings {
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}
