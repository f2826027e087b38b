/*
 * Empty marker component with no fields or behaviour; it only tags a GameObject.
 */
using UnityEngine;

public class WheelWithSubstaceRight : MonoBehaviour {
}
