// Stand-in for UnityCar's Drivetrain: the engine and gearbox values that the game tunes and the spec screen reads; speed, RPM and gear follow the car's Rigidbody.
using UnityEngine;

public class Drivetrain : MonoBehaviour {
	public enum Transmissions { RWD, FWD, AWD }

	public float RPM2angularVelo { get { return 2f * Mathf.PI / 60f; } }
	public float KW2HP { get { return 1.341f; } }

	public Transmissions transmission = Transmissions.RWD;
	public float frontRearPowerRepartition = 0.5f;

	public float maxPower = 210f;
	public float maxPowerRPM = 5000f;
	public float maxTorque = 360f;
	public float maxTorqueRPM = 2500f;
	public float minRPM = 1000f;
	public float maxRPM = 6000f;
	public float powerMultiplier = 1f;
	public float externalMultiplier = 1f;
	public float actualMultiplier = 1f;
	public bool useTorqueCurve;
	public bool userTorqueFile;

	public bool turboCharged;
	public float maxTurboPressure;
	public float externalTurboPressure;
	public float actualMaxTurboPressure;
	public float currentTurboPressure;

	public float[] gearRatios = new float[] { -2.66f, 0f, 2.66f, 1.78f, 1.3f, 1f, 0.74f };
	public float finalDriveRatio = 3.09f;
	public float shiftTime = 0.5f;
	public bool automatic = true;

	public int gear = 2;
	public float rpm;
	public float throttle;
	public float velo;

	float curveFactor = 1f;
	float curvePressure;

	void Awake() {
		actualMultiplier = powerMultiplier * externalMultiplier;
		actualMaxTurboPressure = maxTurboPressure + externalTurboPressure;
		CalcValues(powerMultiplier, useTorqueCurve || userTorqueFile, maxTurboPressure);
		rpm = minRPM;
	}

	// Sets the engine's reference: with this factor and turbo pressure the curve peaks at maxTorque and maxPower.
	public void CalcValues(float factor, bool setupTorqueCurve, float turboPressure) {
		curveFactor = factor != 0f ? factor : 1f;
		curvePressure = turboPressure;
	}

	// Torque in Nm at this RPM: rises to maxTorque at maxTorqueRPM, falls to the torque giving maxPower at maxPowerRPM,
	// then power falls by 30% up to maxRPM; nothing above maxRPM (rev limiter).
	public float CalcEngineTorque(float factor, float rpm, float turboPressure) {
		if (rpm > maxRPM || rpm < 0f) return 0f;
		float powerTorque = maxPower / (Mathf.Max(maxPowerRPM, 1f) * RPM2angularVelo * 0.001f * KW2HP);
		float torque;
		if (rpm <= maxTorqueRPM) {
			float x = 1f - rpm / Mathf.Max(maxTorqueRPM, 1f);
			torque = maxTorque * (1f - 0.4f * x * x);
		} else if (rpm <= maxPowerRPM) {
			torque = Mathf.Lerp(maxTorque, powerTorque, (rpm - maxTorqueRPM) / (maxPowerRPM - maxTorqueRPM));
		} else {
			float y = maxRPM > maxPowerRPM ? (rpm - maxPowerRPM) / (maxRPM - maxPowerRPM) : 1f;
			torque = powerTorque * maxPowerRPM / rpm * (1f - 0.3f * y);
		}
		torque *= factor / curveFactor;
		if (turboCharged) torque *= (1f + turboPressure * 0.5f * 0.675f) / (1f + curvePressure * 0.5f * 0.675f);
		return torque;
	}

	void FixedUpdate() {
		Rigidbody body = GetComponent<Rigidbody>();
		velo = body != null ? body.velocity.magnitude : 0f;

		CarDynamics carDynamics = GetComponent<CarDynamics>();
		CarController controller = carDynamics != null ? carDynamics.carController : GetComponent<CarController>();
		throttle = controller != null ? controller.throttle : 0f;

		float radius = carDynamics != null ? carDynamics.averageWheelsRadius : 0.34f;
		float wheelRPM = velo / radius / RPM2angularVelo;
		if (automatic && gear >= 2) {
			gear = gearRatios.Length - 1;
			for (int i = 2; i < gearRatios.Length; i++) {
				if (wheelRPM * Mathf.Abs(gearRatios[i]) * finalDriveRatio <= maxPowerRPM) {
					gear = i;
					break;
				}
			}
		}
		gear = Mathf.Clamp(gear, 0, gearRatios.Length - 1);
		rpm = Mathf.Clamp(wheelRPM * Mathf.Abs(gearRatios[gear]) * finalDriveRatio, minRPM, maxRPM);
		currentTurboPressure = turboCharged ? actualMaxTurboPressure * throttle * Mathf.Clamp01(rpm / maxTorqueRPM) : 0f;
	}
}
