// Stand-in for Unity's Application, Screen, SystemInfo, QualitySettings and the Android Java bridge (which does nothing off Android).
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application {
		/// <summary>
		/// Always Android and never the editor, whatever the host runs on; Unity reports the real
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get; internal set; }
		public static bool quitRequested { get; private set; }
		public static string persistentDataPath {
			get {
				string path = Path.Combine(Directory.GetCurrentDirectory(), "persistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// Only logs the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only logs and sends OnApplicationQuit to live scripts, once; a Unity player would close.
		/// </summary>
		public static void Quit() {
			Debug.Log("Application.Quit");
			if (!quitRequested) Engine.Broadcast("OnApplicationQuit");
			quitRequested = true;
		}
		internal static void Reset() { loadedLevel = 0; quitRequested = false; }
	}

	public static class Screen {
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class SystemInfo {
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
	}

	public static class QualitySettings {
		public static int masterTextureLimit { get; set; }
	}

	// Calls do nothing; a call that gives a Java object gives an empty one, so that calls on it do nothing too.
	public class AndroidJavaObject : IDisposable {
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Nothing<T>(); }
		public T GetStatic<T>(string fieldName) { return Nothing<T>(); }
		public void Dispose() { }
		static T Nothing<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(string.Empty) : default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
