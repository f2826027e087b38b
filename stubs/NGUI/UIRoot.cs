// Stand-in for NGUI's UIRoot, UIAtlas and UICamera (Tasharen Entertainment): the UI's root object, an atlas that can point at a replacement, and the hovered object.
using UnityEngine;

public class UIRoot : MonoBehaviour {
}

public class UIAtlas : MonoBehaviour {
	public UIAtlas replacement;
}

public class UICamera : MonoBehaviour {
	public static GameObject hoveredObject;

	public static bool IsHighlighted(GameObject go) { return hoveredObject != null && hoveredObject == go; }
}
