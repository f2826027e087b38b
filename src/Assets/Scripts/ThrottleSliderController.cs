/*
 * Snaps this object's UISlider to 1 once it passes 0.8 and resets it to 0 on SliderRelease.
 */
using UnityEngine;

public class ThrottleSliderController : MonoBehaviour {

	private UISlider UIslider;

	void Start () {
		UIslider = GetComponent<UISlider>();
	}

	void SliderRelease(){
		UIslider.sliderValue = 0f;
	}


	void Update(){
		if (UIslider.sliderValue > 0.8f)
			UIslider.sliderValue = 1f;
	}
}
