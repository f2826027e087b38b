using UnityEngine;

public class MiniMapManager : MonoBehaviour {
	
	public Transform miniMap;
	public Transform carTransform;
	public Transform carPositionMarker;
	public Transform ghostTransform;
	public Transform ghostPositionMarker;
	public Transform trackLocatorTopLeft;
	public Transform trackLocatorBottomRight;
	
	private float mapWidth;
	public float mapHeight;
	
	public float positionMarkerDimension = 1f;
	private float miniMapWidth;
	private float miniMapHeight;
	
	private Vector3 miniMapTopLeft;
	
	// Use this for initialization
	void Start () {
		// calculate size of track
		mapWidth = Mathf.Abs (trackLocatorBottomRight.position.x - trackLocatorTopLeft.position.x);
		// The track lies in the XZ plane, so world z supplies the map height. The locators must
		// differ in x and z, or the marker offsets divide by zero.
		mapHeight = Mathf.Abs (trackLocatorBottomRight.position.z - trackLocatorTopLeft.position.z);
		
		// calculate size of miniMap
		miniMapWidth = miniMap.gameObject.GetComponent<UISprite>().width;
		miniMapHeight = miniMap.gameObject.GetComponent<UISprite>().height;
		
		// calculate top left corner of miniMap
		miniMapTopLeft = miniMap.localPosition + new Vector3(-miniMapWidth * 0.5f, miniMapHeight * 0.5f, 1.0f);
		
		// adjust dimension of position markers
		carPositionMarker.localScale *= positionMarkerDimension;
		
		// The ghost marker is scaled only when a ghost exists to track.
		if (ghostTransform) {
			ghostPositionMarker.localScale *= positionMarkerDimension;
		}
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so markers read positions after this frame's movement.
	/// </summary>
	void LateUpdate () {
		if (carTransform) {
			// update position of the car
			UpdatePositionMarker(ref carPositionMarker, ref carTransform);
		}
		
		if (ghostTransform) {
			// update position of the ghost
			UpdatePositionMarker(ref ghostPositionMarker, ref ghostTransform);
		}
	}
		
	/// <summary>
	/// Scales world offset from the top-left locator to minimap units. Example: track 200 wide,
	/// minimap 100 wide, car 50 units right of the locator: offset.x = -50/200*100 = -25, so the
	/// marker sits 25 right of miniMapTopLeft.
	/// </summary>
	void UpdatePositionMarker (ref Transform marker, ref Transform car) {
		// match visibility of car / ghost
		marker.gameObject.SetActive(car.gameObject.activeInHierarchy);
		
		// match heading of car / ghost
		marker.eulerAngles = new Vector3(0.0f, 0.0f, -car.eulerAngles.y);
		
		// calculate position relative to miniMap
		Vector3 offset = new Vector3(
			(-car.position.x + trackLocatorTopLeft.position.x) / mapWidth * miniMapWidth,
			(-car.position.z + trackLocatorTopLeft.position.z) / mapHeight * miniMapHeight,
			0.0f
		);
		
		// update position of marker
		marker.localPosition = miniMapTopLeft - offset;
	}
}
