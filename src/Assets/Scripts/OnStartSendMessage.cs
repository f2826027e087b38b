/*
 * On Start, calls functionName through SendMessage on target, or on every object beneath it,
 * passing this GameObject as the argument.
 */
using UnityEngine;

public class OnStartSendMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren = false;
	
	void Start()
	{
		Send();
	}
	
	void Send()
	{
		if (string.IsNullOrEmpty(this.functionName)) return;
		// A null target falls back to this GameObject.
		if (this.target == null) target = this.gameObject;
			
		if (includeChildren)
		{
			// Includes the target itself and, by default, only active children.
			var transforms = target.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = transforms.Length; i < imax; ++i)
			{
				Transform t = transforms[i];
				t.gameObject.SendMessage(functionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
