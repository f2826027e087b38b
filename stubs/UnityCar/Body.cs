// Stand-in for UnityCar's Body: marks the car's body mesh, whose renderer's materials the game recolours.
using UnityEngine;

public class Body : MonoBehaviour {
}
