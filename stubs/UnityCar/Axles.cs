// Stand-in for UnityCar's Axles and Axle: the front and rear axles with their wheels and the settings the tuning screens change.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Axle {
	public Wheel leftWheel;
	public Wheel rightWheel;
	public float suspensionTravel = 0.2f;
	public float maxSteeringAngle = 33f;
	public float camber;
	public float forwardGripFactor = 1f;
	public float sidewaysGripFactor = 1f;

	public Wheel[] wheels {
		get { return new Wheel[] { leftWheel, rightWheel }; }
	}
}

public class Axles : MonoBehaviour {
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();

	public Wheel[] allWheels {
		get {
			List<Wheel> list = new List<Wheel>();
			foreach (Wheel wheel in frontAxle.wheels) if (wheel != null) list.Add(wheel);
			foreach (Wheel wheel in rearAxle.wheels) if (wheel != null) list.Add(wheel);
			return list.ToArray();
		}
	}
}
