/*
 * Marker component holding one public integer, indexInChampionship, for other scripts to read.
 */
using UnityEngine;

public class TrackIndex : MonoBehaviour {

	public int indexInChampionship;

}
