// Stand-in for NGUI's UIToggle (Tasharen Entertainment): a checkbox or radio button; a change runs onChange with UIToggle.current set, checking one unchecks the rest of its group.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour {
	static readonly List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool started;
	bool active;

	public bool value {
		get { return started ? active : startsActive; }
		set { if (started) Set(value); else startsActive = value; }
	}

	public bool isChecked {
		get { return value; }
		set { this.value = value; }
	}

	void Awake() { if (!list.Contains(this)) list.Add(this); }

	void OnDestroy() { list.Remove(this); }

	// As NGUI does: the value set before the start is applied now, with onChange.
	void Start() {
		started = true;
		active = !startsActive;
		Set(startsActive);
	}

	void Set(bool state) {
		if (active == state) return;
		if (group != 0 && state)
			foreach (UIToggle t in list.ToArray())
				if (t != this && t != null && t.group == group) t.value = false;
		active = state;
		UIToggle previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}
}
