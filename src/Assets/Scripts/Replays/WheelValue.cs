/*
 * One wheel's values for one recorded step, kept per wheel in a SnapShot's wheel lists.
 */
using System;

[Serializable]
public class WheelValue {
	public float compression;
	public float angularVelocity;
	public float steering;
	public float dynamicCamber;
	public float slipVelo;
	public float slipVeloSmoke;
	public SerializableVector3 wheelVelo = new SerializableVector3(0, 0, 0);
	public int materialIndex;
}
