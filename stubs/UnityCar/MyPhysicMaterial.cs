// Stand-in for UnityCar's MyPhysicMaterial: a track surface entry, holding the skidmarks drawn on it.
using System;

[Serializable]
public class MyPhysicMaterial {
	public Skidmarks skidmarks;
}
