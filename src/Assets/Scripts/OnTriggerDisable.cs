using UnityEngine;

public class OnTriggerDisable : MonoBehaviour {
		
	public Transform[] transforms;
		
	// Use this for initialization
	void Start () {
		if (transforms.Length == 0) {

			// The list is empty when none was assigned, so it is filled with every descendant. The
			// length is one short because GetComponentsInChildren also returns this object's own
			// transform, which is skipped.
			Transform[] _allTransforms = GetComponentsInChildren<Transform> ();
			
			// loop through all transforms and find children only
			transforms = new Transform[_allTransforms.Length - 1];
			int counter = 0;
			foreach (Transform _transform in _allTransforms) {
				if (_transform != transform) {
					transforms [counter] = _transform;
					counter++;
				}
			}
		}
		
		// deactivate all objects
		foreach (Transform _object in transforms) {
			_object.gameObject.SetActive (false);
		}
	}
		
	/// <summary>
	/// Any collider entering shows the objects, with no filtering by tag or layer.
	/// </summary>
	void OnTriggerEnter () {
		// activate all objects
		foreach (Transform _object in transforms) {
			_object.gameObject.SetActive (true);
		}
	}
	
	void OnTriggerExit () {
		// deactivate all objects
		foreach (Transform _object in transforms) {
			_object.gameObject.SetActive (false);
		}
	}
}
