// Stand-in for UnityCar's CarDynamics: the car's axles, controller, surfaces and centre of mass that the game tunes and reads.
using System;
using UnityEngine;

public class CarDynamics : MonoBehaviour {
	public enum Controller { axis, mouse, mobile, external }

	public Controller controller = Controller.mobile;
	public MyPhysicMaterial[] physicMaterials = new MyPhysicMaterial[0];
	public float xlocalPosition;
	public float ylocalPosition;
	public float zlocalPosition;
	public float frontRearWeightRepartition = 0.5f;
	public bool allWheelsOutOfTrack;

	CarController activeController;

	public Axles axles {
		get { return GetComponent<Axles>(); }
	}

	public CarController carController {
		get {
			if (activeController == null) activeController = GetComponent<CarController>();
			return activeController;
		}
	}

	public float averageWheelsRadius {
		get {
			Wheel[] wheels = axles != null ? axles.allWheels : new Wheel[0];
			if (wheels.Length == 0) return 0.34f;
			float sum = 0f;
			foreach (Wheel wheel in wheels) sum += wheel.radius;
			return sum / wheels.Length;
		}
	}

	void Awake() {
		SetCenterOfMass(new Vector3(xlocalPosition, ylocalPosition, zlocalPosition));
	}

	// enables the controller of that kind (the mobile one or the others) and makes it the car's controller
	public void SetController(string name) {
		controller = (Controller)Enum.Parse(typeof(Controller), name);
		foreach (CarController c in GetComponents<CarController>()) {
			c.enabled = (c is MobileCarController) == (controller == Controller.mobile);
			if (c.enabled) activeController = c;
		}
	}

	// the axles hold the wheel settings; there is no tire simulation to pass them to
	public void SetWheelsParams() {
	}

	// moves the centre of mass and shares the weight between the axles by its distance to each
	public void SetCenterOfMass(Vector3 centerOfMass) {
		xlocalPosition = centerOfMass.x;
		ylocalPosition = centerOfMass.y;
		zlocalPosition = centerOfMass.z;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null) body.centerOfMass = centerOfMass;
		Axles a = axles;
		if (a == null) return;
		float frontZ = AxleZ(a.frontAxle);
		float rearZ = AxleZ(a.rearAxle);
		if (Mathf.Abs(frontZ - rearZ) < 0.001f) return;
		frontRearWeightRepartition = Mathf.Round(Mathf.Clamp01((zlocalPosition - rearZ) / (frontZ - rearZ)) * 100f) / 100f;
	}

	float AxleZ(Axle axle) {
		float sum = 0f;
		int count = 0;
		foreach (Wheel wheel in axle.wheels) {
			if (wheel == null) continue;
			sum += transform.InverseTransformPoint(wheel.transform.position).z;
			count++;
		}
		return count > 0 ? sum / count : 0f;
	}

	public bool OneWheelOnAir() {
		Axles a = axles;
		if (a == null) return false;
		foreach (Wheel wheel in a.allWheels) {
			if (!wheel.onGroundDown) return true;
		}
		return false;
	}
}
