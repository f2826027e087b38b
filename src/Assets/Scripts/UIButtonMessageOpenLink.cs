/*
 * Each NGUI event handler acts only while the component is enabled and only for its matching
 * Trigger value. mHighlighted remembers the last hover state so that OnEnable can check the hover
 * again after the component is switched back on.
 */
using UnityEngine;

/// <summary>
/// Opens the specified link on the chosen trigger.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Message")]
public class UIButtonMessageOpenLink : MonoBehaviour
{
    public string link;

	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public Trigger trigger = Trigger.OnClick;
	
	bool mStarted = false;
	bool mHighlighted = false;

	void Start () { mStarted = true; }

	/// <summary>
	/// Skipped before Start has run and when the object was not highlighted, so only a re-enable
	/// after a hover calls OnHover again with the current highlight state.
	/// </summary>
	void OnEnable () { if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject)); }

	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
				(!isOver && trigger == Trigger.OnMouseOut)) Send();
			mHighlighted = isOver;
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
				(!isPressed && trigger == Trigger.OnRelease)) Send();
		}
	}

	void OnClick () { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick () { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	/// <summary>
	/// Open the link.
	/// </summary>

	void Send ()
	{
		if (link != string.Empty)
        {
            Application.OpenURL(link);
        }
	}
}
