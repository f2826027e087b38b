using UnityEngine;

// Shown on the spec sheet; the layout's name is printed with "_" as a space.
public class CarSpecs : MonoBehaviour
{

	public enum Layouts { Front_Engine, Mid_Engine, Rear_Engine }

	/// <summary>
	/// ToString of this value is printed, so renaming a value changes the shown text.
	/// </summary>
	public Layouts layout;
	public string engine;
}
