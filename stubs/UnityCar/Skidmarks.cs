// Stand-in for UnityCar's Skidmarks: the skidmark object and the two textures (normal and slick tires) the game swaps on its material.
using UnityEngine;

public class Skidmarks : MonoBehaviour {
	public Texture normalTexture;
	public Texture slickTexture;
}
