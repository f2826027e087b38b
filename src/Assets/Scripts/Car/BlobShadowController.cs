/*
 * Every frame, pins this shadow a fixed height above its parent, facing straight down.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {

	Transform mTranform;

	void Start () {
		mTranform = transform;
	}
	
	void Update () {
		mTranform.position = mTranform.parent.position + Vector3.up * 8.246965f; // hack
		// The parent's forward as up vector makes the shadow turn with its heading.
		mTranform.rotation = Quaternion.LookRotation(-Vector3.up , mTranform.parent.forward);
	}
}
