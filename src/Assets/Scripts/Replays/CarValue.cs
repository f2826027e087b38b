/*
 * A car's drivetrain, brake and body-velocity values for one recorded physics step, serializable
 * so the replay can be stored.
 */
using System;

[Serializable]
public class CarValue {
	public float rpm;
	public float throttle;
	public float currentTurboPressure;
	public float blowOff;
	public int gear;
	public float brake;
	public SerializableVector3 velocity = new SerializableVector3(0, 0, 0);
	public SerializableVector3 angularVelocity = new SerializableVector3(0, 0, 0);
}
