// Stand-in for NGUI's UIGrid and UIScrollView (Tasharen Entertainment): the grid only takes the request to lay its children out; the scroll view goes back to where it started.
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public bool repositionNow;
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
