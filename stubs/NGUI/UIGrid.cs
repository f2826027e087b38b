// Stand-in for NGUI's UIGrid and UIScrollView (Tasharen Entertainment): the grid lays its active children out in cells when asked; the scroll view goes back to where it started.
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update() {
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition() {
		int i = 0;
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
			i++;
		}
	}
}

public class UIScrollView : MonoBehaviour {
	Vector3 startPosition;
	bool started;

	void Start() {
		startPosition = transform.localPosition;
		started = true;
	}

	public void ResetPosition() {
		if (started) transform.localPosition = startPosition;
	}
}
