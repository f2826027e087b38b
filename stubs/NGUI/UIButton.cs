// Stand-in for NGUI's UIButton, UIButtonMessage and UIButtonActivate (Tasharen Entertainment): a button that can be disabled, one that sends its message to a target when clicked, and one that shows or hides its target (a panel) when clicked.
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

public class UIButtonActivate : MonoBehaviour {
	public GameObject target;
	public bool state = true;

	void OnClick() {
		if (target != null) target.SetActive(state);
	}
}
