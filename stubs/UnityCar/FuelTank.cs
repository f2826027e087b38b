// Stand-in for UnityCar's FuelTank: marks the fuel tank's collider, which the cameras leave out of the car's size.
using UnityEngine;

public class FuelTank : MonoBehaviour {
}
