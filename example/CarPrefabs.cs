/*
 * Builds two prefabs for each entry of specs and registers both with Resources inside the callback
 * handed to Engine.Build: a kinematic garage car and a physics-driven race car. The callback also
 * registers four empty atlas objects. Register pairs specs[i] with GameData.CarNames[i] and
 * GameData.PrefabPath(i), so specs must list the cars in the same order and count as CarNames. Car
 * builds the parts both variants share, returns early for the garage car, and only then adds the
 * race components. Wheel and Part create the child objects these hang on.
 */
using UnityEngine;

// The car prefabs, registered with Resources under each vehicle's prefabPath (the race car) and prefabPath + "_Garage"
// (the showroom car of the menu): UnityCar's parts with the engine and chassis values of each car, the body and wheel
// models whose materials the customizations change, and on the race car what the race reads on it.
public static class CarPrefabs {
	/// <summary>
	/// Engine and chassis values for one car. turboPressure stays 0 unless set, which makes Car set
	/// turboCharged false. In each gears array, index 0 is the negative reverse ratio, index 1 is
	/// neutral (0), and the rest are the forward gears.
	/// </summary>
	class Spec {
		public float power, powerRPM, torque, torqueRPM, maxRPM, finalDrive, shiftTime, turboPressure, mass;
		public float[] gears;
		public CarSpecs.Layouts layout;
		public string engine;
	}

	static readonly Spec[] specs = {
		new Spec { power = 250, powerRPM = 6400, torque = 275, torqueRPM = 4800, maxRPM = 7500, finalDrive = 4.1f, shiftTime = 0.4f, mass = 1250,
			gears = new float[] { -3.4f, 0f, 3.3f, 1.9f, 1.3f, 1f, 0.8f }, layout = CarSpecs.Layouts.Front_Engine, engine = "2.0L SR20DE I4" },
		new Spec { power = 330, powerRPM = 5600, torque = 440, torqueRPM = 4000, maxRPM = 6800, finalDrive = 3.27f, shiftTime = 0.35f, turboPressure = 0.8f, mass = 1490,
			gears = new float[] { -3.5f, 0f, 3.8f, 2.26f, 1.64f, 1.27f, 1f, 0.79f }, layout = CarSpecs.Layouts.Front_Engine, engine = "3.0L 2JZ-GTE I6 Twin Turbo" },
		new Spec { power = 280, powerRPM = 6500, torque = 314, torqueRPM = 5000, maxRPM = 8000, finalDrive = 4.1f, shiftTime = 0.3f, turboPressure = 0.7f, mass = 1280,
			gears = new float[] { -3.5f, 0f, 3.48f, 2.02f, 1.39f, 1f, 0.72f }, layout = CarSpecs.Layouts.Front_Engine, engine = "1.3L 13B-REW Rotary Twin Turbo" }
	};

	public static void Register() {
		Engine.Build(() => {
			for (int i = 0; i < specs.Length; i++) {
				string path = GameData.PrefabPath(i);
				// The garage variant goes under path + "_Garage". A path of "Vehicles/A_B" gives
				// the keys "Vehicles/A_B_Garage" and "Vehicles/A_B".
				Resources.Register(path + "_Garage", Car(GameData.CarNames[i] + "_Garage", specs[i], false));
				Resources.Register(path, Car(GameData.CarNames[i], specs[i], true));
			}
			// Each atlas object holds an empty UIAtlas and is registered under a key such as
			// "Atlases/RimsAtlasGO".
			foreach (string atlas in new string[] { "Vinyls", "Rims", "Tires", "Stages" }) {
				GameObject go = new GameObject(atlas + "AtlasGO");
				go.AddComponent<UIAtlas>();
				Resources.Register("Atlases/" + atlas + "AtlasGO", go);
			}
		});
	}

	static GameObject Car(string name, Spec s, bool race) {
		GameObject car = new GameObject(name);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = s.mass;
		// Only the race car is moved by physics; the garage car is kinematic.
		body.isKinematic = !race;
		BoxCollider box = car.AddComponent<BoxCollider>();
		// The box is 1.8 wide, 1.3 high and 4.3 long. Raising its center by half the height, 0.65,
		// puts its bottom at y = 0.
		box.center = new Vector3(0f, 0.65f, 0f);
		box.size = new Vector3(1.8f, 1.3f, 4.3f);

		Drivetrain d = car.AddComponent<Drivetrain>();
		d.maxPower = s.power;
		d.maxPowerRPM = s.powerRPM;
		d.maxTorque = s.torque;
		d.maxTorqueRPM = s.torqueRPM;
		d.maxRPM = s.maxRPM;
		// Cloning gives each Drivetrain its own ratio array, so changing one prefab's ratios
		// leaves the spec and the other variant untouched.
		d.gearRatios = (float[])s.gears.Clone();
		d.finalDriveRatio = s.finalDrive;
		d.shiftTime = s.shiftTime;
		d.turboCharged = s.turboPressure > 0f;
		d.maxTurboPressure = s.turboPressure;

		Axles axles = car.AddComponent<Axles>();
		// The wheels sit 0.75 to each side and 1.3 ahead or behind, giving a track of 1.5 and a
		// wheelbase of 2.6. Only the front steers (35 degrees against 0 at the rear), and it has
		// the stronger negative camber.
		axles.frontAxle = new Axle { leftWheel = Wheel(car, "WheelFL", -0.75f, 1.3f), rightWheel = Wheel(car, "WheelFR", 0.75f, 1.3f),
			suspensionTravel = 0.2f, maxSteeringAngle = 35f, camber = -1.5f };
		axles.rearAxle = new Axle { leftWheel = Wheel(car, "WheelRL", -0.75f, -1.3f), rightWheel = Wheel(car, "WheelRR", 0.75f, -1.3f),
			suspensionTravel = 0.2f, maxSteeringAngle = 0f, camber = -0.5f };
		car.AddComponent<CarDynamics>().ylocalPosition = 0.3f;
		CarSpecs carSpecs = car.AddComponent<CarSpecs>();
		carSpecs.layout = s.layout;
		carSpecs.engine = s.engine;

		GameObject bodyModel = Part(car, "Body", Vector3.zero);
		bodyModel.AddComponent<Body>();
		// Slot 0 holds a Specular material named "body" and slot 1 a Diffuse one named "details",
		// both new for each car.
		bodyModel.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material(Shader.Find("Specular")) { name = "body" }, new Material(Shader.Find("Diffuse")) { name = "details" } };
		bodyModel.AddComponent<MeshFilter>();
		// The garage car ends here with physics, drivetrain, axles, specs and body model.
		if (!race) return car;

		car.AddComponent<MobileCarController>();
		car.AddComponent<Arcader>();
		car.AddComponent<PointsManager>();
		car.AddComponent<WrongDirectionChecker>();
		car.AddComponent<NGUIDashBoard>();
		GameObject lights = Part(car, "BrakeLights", new Vector3(0f, 0.8f, -2.1f));
		car.AddComponent<BrakeLights>().brakeLights = lights;
		SparkManager sparks = car.AddComponent<SparkManager>();
		sparks.leftSparkles = Part(car, "LeftSparkles", new Vector3(-0.9f, 0.3f, 0f)).AddComponent<ParticleSystem>();
		sparks.rightSparkles = Part(car, "RightSparkles", new Vector3(0.9f, 0.3f, 0f)).AddComponent<ParticleSystem>();
		Part(car, "BlobShadow", Vector3.zero).AddComponent<BlobShadowController>();
		Transform hood = Part(car, "HoodCamera", new Vector3(0f, 1.1f, 0.6f)).transform;
		CarCameras cameras = car.AddComponent<CarCameras>();
		// Four views are set up: a chase camera 6 back and 2 up, and a camera fixed to and aimed
		// at the hood point. The third is a still camera marked for replays and kept out of
		// selection and race start. The fourth is a free orbit camera kept out of race start.
		cameras.cameras = new MyCamera[] {
			new MyCamera { type = CarCameras.Types.SmoothLookAt, distance = 6f, height = 2f },
			new MyCamera { type = CarCameras.Types.FixedTo, position = hood, target = hood, distance = 0f, height = 0f },
			new MyCamera { type = CarCameras.Types.StandStill, distance = 10f, height = 3f, isReplay = true, isSelectable = false, isForRaceStart = false },
			new MyCamera { type = CarCameras.Types.FreeOrbit, distance = 8f, height = 3f, isForRaceStart = false }
		};
		return car;
	}

	/// <summary>
	/// The wheel part sits at height 0.32, equal to its radius. Its Model child gets rim and tire
	/// materials in slots 0 and 1, and its Caliper child stays empty.
	/// </summary>
	static Wheel Wheel(GameObject car, string name, float x, float z) {
		Wheel wheel = Part(car, name, new Vector3(x, 0.32f, z)).AddComponent<Wheel>();
		wheel.radius = 0.32f;
		wheel.model = Part(wheel.gameObject, "Model", Vector3.zero);
		wheel.model.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material(Shader.Find("Specular")) { name = "rim" }, new Material(Shader.Find("Diffuse")) { name = "tire" } };
		wheel.model.AddComponent<MeshFilter>();
		wheel.caliperModel = Part(wheel.gameObject, "Caliper", Vector3.zero);
		return wheel;
	}

	static GameObject Part(GameObject parent, string name, Vector3 position) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.localPosition = position;
		return g;
	}
}
