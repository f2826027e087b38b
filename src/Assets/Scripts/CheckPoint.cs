using UnityEngine;

public class CheckPoint : MonoBehaviour {
	public bool passed;
	public WrongDirectionChecker wrongDirectionChecker;	// the player's car, set by the RaceManager

	void OnTriggerEnter(Collider other) {
		// only the player's car counts, and only while it drives the right way
		WrongDirectionChecker checker = other.GetComponentInParent<WrongDirectionChecker>();
		if (checker != null && checker == wrongDirectionChecker && !checker.wrongDirection) {
			passed = true;
		}
	}
}
