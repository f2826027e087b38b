// Stand-in for NGUI's UIButton and UIButtonMessage (Tasharen Entertainment): a button that can be disabled, and one that sends its message to a target when clicked.
using UnityEngine;

public class UIButton : MonoBehaviour {
	public bool isEnabled {
		get { return enabled; }
		set { enabled = value; }
	}
}

public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	void OnClick() {
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
