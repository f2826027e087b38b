/*
 * Turns its child transforms, in hierarchy order, into the points path that WrongDirectionChecker
 * reads. With closed, the first point is repeated, so four children give five points. TrackScene's
 * containers already end on the first corner, so closing them adds a zero-length segment, which
 * the checker skips.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointEditor : MonoBehaviour {
	public bool inverseDirection;
	[HideInInspector]
	public Vector3[] points = new Vector3[0];	// the path through the child waypoints, in driving order

	public void InitSpline(bool closed) {
		List<Vector3> path = new List<Vector3>();
		foreach (Transform waypoint in transform) {
			path.Add(waypoint.position);
		}
		if (inverseDirection) {
			path.Reverse();
		}
		if (closed && path.Count > 1) {
			path.Add(path[0]);
		}
		points = path.ToArray();
	}
}
