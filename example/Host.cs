/*
 * Boots the game through Start, then serves each typed action through Do, which splits the line on
 * whitespace and dispatches on its first word. After a handled action, Do lets three more frames
 * pass. Game time moves only in whole frames of FrameTime through Run. Errors the engine records
 * during an action, and any exception the action throws, are appended to its reply as ERROR lines.
 * Send, Set and RaceActions find objects by name or by parent/child path through Find.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// Unity's part: registers the scenes and the assets, loads the boot scene, runs the frames, and turns one typed
// action into what the player's touch would do (an NGUI button's message, a widget's change, a key, time passing).
public static class Host {
	public const float FrameTime = 1f / 30f;

	// The menu's input fields: what each one's submit calls, as the scene wires it.
	public static readonly Dictionary<UILabel, Action> Submits = new Dictionary<UILabel, Action>();

	public static void Start() {
		Submits.Clear();
		Engine.RegisterScene(0, BootScene.Build);
		Engine.RegisterScene(1, MenuScene.Build);
		TrackScene.Register();
		GameData.RegisterArt();
		CarPrefabs.Register();
		Application.LoadLevel(0);
		for (int i = 0; i < 100 && Application.loadedLevel != 1; i++) Run(1);
		Run(5);
	}

	public static string Do(string action) {
		// A null separator array splits on any whitespace, and dropping empty entries keeps
		// repeated spaces from making empty words.
		string[] w = action.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return string.Empty;
		// Only errors added after this count are reported, so each reply lists just what its own
		// action caused.
		int errors = Engine.Errors.Count;
		string result;
		try {
			switch (w[0]) {
				case "send": result = Send(w); break;
				case "set": result = Set(action, w); break;
				case "key":
					Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
					result = "key " + w[1];
					break;
				case "wait":
					// Three frames fewer, because every handled action ends with three more: wait
					// 1 runs about 27 frames here and 30 in all, and a wait under 0.1 s runs none
					// here.
					Run(Mathf.CeilToInt(Number(w[1]) / FrameTime) - 3);
					result = "waited " + w[1] + " s";
					break;
				// Show returns at once, so no frames run and no ERROR lines are added.
				case "show": return Show();
				case "drive": result = RaceActions.Drive(Number(w[1]), Number(w[2]), Number(w[3])); break;
				case "enter": result = RaceActions.Enter(w[1]); break;
				case "collide": result = RaceActions.Collide(w[1]); break;
				case "tap": result = RaceActions.Tap(Number(w[1]), Number(w[2])); break;
				case "drag": result = RaceActions.Drag(w[1], Number(w[2]), Number(w[3]), w.Length > 4 ? (int)Number(w[4]) : 0); break;
				case "scroll":
					Input.SetAxis("Mouse ScrollWheel", Number(w[1]));
					Run(1);
					Input.SetAxis("Mouse ScrollWheel", 0f);
					result = "scrolled " + w[1];
					break;
				default: return "unknown action: " + w[0];
			}
			Run(3);
		} catch (Exception e) {
			Engine.Errors.Add(e);
			result = "failed: " + action;
		}
		for (int i = errors; i < Engine.Errors.Count; i++) result += "\nERROR " + Engine.Errors[i].GetType().Name + ": " + Engine.Errors[i].Message;
		return result;
	}

	static string Send(string[] w) {
		GameObject target = Find(w[1]);
		// With a fourth word, that object is the message's argument; otherwise the target passes
		// itself.
		GameObject sender = w.Length > 3 ? Find(w[3]) : target;
		if (target == null || sender == null) return "no such object: " + (target == null ? w[1] : w[3]);
		try {
			target.SendMessage(w[2], sender, SendMessageOptions.RequireReceiver);
		} catch (InvalidOperationException) {
			return "nobody on " + w[1] + " takes " + w[2];
		}
		return "sent " + w[2] + " to " + w[1] + (w.Length > 3 ? " from " + w[3] : string.Empty);
	}

	static string Set(string action, string[] w) {
		GameObject g = Find(w[1]);
		if (g == null) return "no such object: " + w[1];
		UIToggle toggle = g.GetComponent<UIToggle>();
		UIProgressBar slider = g.GetComponent<UIProgressBar>();
		UILabel label = g.GetComponent<UILabel>();
		// The value is the rest of the typed line after the object's name, with inner spaces kept:
		// "set Form/Name  Ann Lee" gives "Ann Lee". With nothing after the name the value is
		// empty, and a toggle then fails to parse it.
		string value = action.Substring(action.IndexOf(w[1], action.IndexOf(w[0]) + w[0].Length) + w[1].Length).Trim();
		if (toggle != null) toggle.value = bool.Parse(value);
		else if (slider != null) slider.value = Number(value);
		else if (label != null) {
			label.text = value;
			if (Submits.ContainsKey(label)) Submits[label]();
		} else return w[1] + " is no toggle, slider or input";
		return "set " + w[1] + " to \"" + value + "\"";
	}

	static string Show() {
		StringBuilder labels = new StringBuilder("scene " + Application.loadedLevel);
		StringBuilder sprites = new StringBuilder("\nsprites:");
		StringBuilder toggles = new StringBuilder("\nchecked:");
		foreach (GameObject g in Engine.Objects) {
			if (!g.activeInHierarchy) continue;
			UILabel label = g.GetComponent<UILabel>();
			UISprite sprite = g.GetComponent<UISprite>();
			UIToggle toggle = g.GetComponent<UIToggle>();
			string name = (g.transform.parent != null ? g.transform.parent.name + "/" : string.Empty) + g.name;
			if (label != null && label.text != string.Empty) labels.Append("\n  " + name + ": " + label.text.Trim().Replace("\n", " | "));
			if (sprite != null && sprite.spriteName != string.Empty) sprites.Append(" " + name + "=" + sprite.spriteName);
			if (toggle != null && toggle.value) toggles.Append(" " + g.name);
		}
		Camera view = Camera.main;
		return labels.ToString() + sprites + toggles + (view != null ? "\ncamera: " + view.name + " at " + view.transform.position : string.Empty);
	}

	// The object of that name (or path "parent/child"), an active one if there is one.
	public static GameObject Find(string path) {
		string[] parts = path.Split('/');
		GameObject found = null;
		foreach (GameObject g in Engine.Objects) {
			Transform t = g.transform;
			int i = parts.Length - 1;
			// Walks up from each object, matching path parts from the last: "Panel/Button" matches
			// any Button whose parent is Panel, whatever lies above Panel.
			while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
			if (i >= 0) continue;
			// An active match returns at once; otherwise the first inactive match is kept, or null
			// if there is none.
			if (g.activeInHierarchy) return g;
			if (found == null) found = g;
		}
		return found;
	}

	public static void Run(int frames) {
		for (int i = 0; i < frames; i++) Engine.Frame(FrameTime);
	}

	static float Number(string text) {
		// InvariantCulture reads "0.5" the same on every locale; text that is no number throws and
		// fails the action.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
