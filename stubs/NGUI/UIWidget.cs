// Stand-in for NGUI's UIWidget, UILabel and UISprite (Tasharen Entertainment): they hold the text, sprite name, colour and size that the scripts set and read.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	// Snaps the widget to whole pixels (there is no atlas here to take a sprite's own size from).
	public virtual void MakePixelPerfect() {
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName = "";
}
