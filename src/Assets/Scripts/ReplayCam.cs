/*
 * Empty component: attaching it adds no data or behaviour.
 */
using UnityEngine;

public class ReplayCam : MonoBehaviour {
}
