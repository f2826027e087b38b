/*
 * Marker component carrying an index and a canBuy flag that starts as true.
 */
using UnityEngine;

public class ThumbIndex : MonoBehaviour {

	public int index;
	public bool canBuy = true;
}
