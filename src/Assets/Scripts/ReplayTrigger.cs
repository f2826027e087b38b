/*
 * While a collider stays inside this trigger, gives the replay manager's active camera the
 * transform of the ReplayCam on this object or its children.
 */
using UnityEngine;


public class ReplayTrigger : MonoBehaviour {

	private ReplayCamManager replayCamManager;
	private ReplayCam camPosition;


	// Use this for initialization
	void Start () {
		// The search for the manager starts at the parent object and walks upward, so a
		// ReplayCamManager on this object itself is never found.
		replayCamManager = transform.parent.gameObject.GetComponentInParent<ReplayCamManager>();
		camPosition = this.GetComponentInChildren<ReplayCam>();
	}
	

	void OnTriggerStay (){

		if(replayCamManager != null && camPosition != null){
			replayCamManager.activeCamera.position = camPosition.transform;
		}
	}


}
