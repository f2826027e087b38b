/*
 * Component holding one public MyCamera reference, activeCamera, with no behaviour.
 */
using UnityEngine;

public class ReplayCamManager : MonoBehaviour {
	public MyCamera activeCamera;
}
