/*
 * Each physics step, shows the brake-light object while the sibling CarController's brake value is
 * positive, and hides it otherwise.
 */
using UnityEngine;

public class BrakeLights : MonoBehaviour {
	[HideInInspector]
	public CarController carController;	
	public GameObject brakeLights;
	
	float	startValue;
	float	intensityValue;
	
	void Awake () {
		carController = transform.GetComponent<CarController>();
		// Starts hidden, and with no object assigned, all toggling is skipped.
		if (brakeLights)
			brakeLights.SetActive(false);
	}
	void OnDestroy () {
		if (brakeLights)
			brakeLights.SetActive(false);
	}
	
	void FixedUpdate () {
		if (brakeLights) {
			if (carController.brake > 0) {
				brakeLights.SetActive(true);
			} else {
				brakeLights.SetActive(false);
			}
		}
	}
}
