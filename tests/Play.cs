using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat;
using Trollpants.CloudOnce;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the start does (Host.Start, Host.Do) on a device of its own: fresh PlayerPrefs and cloud files.
public static class Play {
	// A new device; what Seed writes there before Start is an earlier version's save.
	public static void NewDevice() {
		// Each device gets its own GUID folder under the temp path, so no test reads prefs or
		// cloud files another test wrote.
		string dir = Path.Combine(Path.GetTempPath(), "drift-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(dir, "prefs.json"));
		Environment.SetEnvironmentVariable("CLOUDSAVE_PATH", Path.Combine(dir, "cloud.json"));
		Environment.SetEnvironmentVariable("APP42_PATH", Path.Combine(dir, "app42.json"));
		// Quit only after the paths change, so the next Start opens the new files with no objects
		// or statics left from the last game.
		Quit();
	}

	// Another device of the same player: new PlayerPrefs, the same cloud.
	public static void NewPhone() {
		// Call only after NewDevice has set PLAYERPREFS_PATH. Only the prefs file changes;
		// cloud.json and app42.json stay shared, as two phones share one cloud.
		string dir = Path.GetDirectoryName(Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"));
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(dir, "prefs2.json"));
		Quit();
	}

	public static void Start(params string[] actions) {
		Host.Start();
		Do(actions);
	}

	public static void Restart(params string[] actions) {
		Quit();
		Start(actions);
	}

	// Closes the game as a quitting player does: every object destroyed (so their OnDestroy run) and the process' state gone.
	static void Quit() {
		// Work on a copy, because destroying objects changes Engine.Objects. Only roots are
		// destroyed, since children go with them; the null check skips objects already destroyed.
		foreach (GameObject g in new List<GameObject>(Engine.Objects))
			if (g != null && g.transform.parent == null) UnityEngine.Object.DestroyImmediate(g);
		Engine.Reset();
		// These statics outlive a quit inside one test process, so they are cleared here: the
		// local scores list and every delegate field of Unibiller.
		Cloud.Provider.SignOut();
		((IList)typeof(MenuManager).GetField("playerLocalScores", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		foreach (FieldInfo f in typeof(Unibiller).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
	}

	public static string Do(params string[] actions) {
		string said = string.Empty;
		// All actions run before the error check, so an error logged by any of them fails the
		// call.
		foreach (string action in actions) said += Host.Do(action) + "\n";
		Assert.Empty(Engine.Errors);
		return said;
	}

	public static void Seed(string key, string value) {
		PlayerPrefsObscured.SetString(key, value);
	}

	public static GameObject Object(string path) {
		GameObject g = Host.Find(path);
		Assert.True(g != null, "no object " + path);
		return g;
	}

	public static string Label(string path) { return Object(path).GetComponent<UILabel>().text; }
	public static string Sprite(string path) { return Object(path).GetComponent<UISprite>().spriteName; }
	public static bool Shown(string path) { return Object(path).activeInHierarchy; }
	public static bool Checked(string path) { return Object(path).GetComponent<UIToggle>().value; }
	public static MenuManager Menu { get { return Object("MenuManager").GetComponent<MenuManager>(); } }
	public static PersistentData Data { get { return Object("PersistentData").GetComponent<PersistentData>(); } }
	/// <summary>
	/// An unset key reads as null, not as an empty string.
	/// </summary>
	public static string Kept(string key) { return PlayerPrefsObscured.GetString(key, null); }
}
