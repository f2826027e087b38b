// Stand-in for NGUI's EventDelegate (Tasharen Entertainment): a callback kept in a widget's onChange list and run when the widget changes.
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate {
	public delegate void Callback();

	Callback callback;

	public EventDelegate(Callback call) { callback = call; }

	public void Execute() {
		// NGUI skips callbacks whose behaviour has been destroyed.
		if (callback == null || callback.Target is UnityEngine.Object o && o == null) return;
		callback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) {
		foreach (EventDelegate d in list)
			if (d.callback == callback) return d;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) list[i].Execute();
	}
}
