// Stand-in for UnityCar's Wheel: the wheel's models, radius, steering and ground contact that the game sets and reads.
using UnityEngine;

public class Wheel : MonoBehaviour {
	public GameObject model;
	public GameObject caliperModel;
	public float radius = 0.34f;
	public float steering;
	public bool onGroundDown = true;
}
