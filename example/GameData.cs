/*
 * Builds the game's starting data, writes it into a PersistentData, and registers blank textures,
 * materials and meshes under the paths that data names. Fill sets single values directly and
 * builds the arrays through small factory methods. RegisterArt calls the same Vehicles, Tires and
 * Rims factories again, so the paths it registers match the ones Fill stored. PrefabPath ties a
 * car's index in CarNames to its resource path, so the order of CarNames decides which car is
 * which.
 */
using UnityEngine;

// The game's data as the boot scene's PersistentData holds it in the inspector: cars, tracks, championships, parts.
// Like Unity's serializer, every array and string is there (empty, never null).
public static class GameData {
	/// <summary>
	/// Vehicles passes indices 0, 1 and 2 to Car, and the prefabs pair each index with the same
	/// position in their specs.
	/// </summary>
	public static readonly string[] CarNames = { "Silvia S15", "Supra MK4", "RX-7 FD" };

	public static string PrefabPath(int index) {
		// Spaces become underscores and hyphens are dropped, so a name such as "A-1 B" gives
		// "Vehicles/A1_B". An index outside CarNames throws.
		return "Vehicles/" + CarNames[index].Replace(" ", "_").Replace("-", "");
	}

	public static void Fill(PersistentData data) {
		data.cash = 150000;
		data.appId = "drift-example";
		// The menu is scene 1, after the boot scene 0; the tracks use levels 2 to 4.
		data.menuLevelIndex = 1;
		data.splashScreen = "Textures/Splash";
		data.loadingImages = new string[] { "Textures/Loading01", "Textures/Loading02" };
		data.vehiclesFree = new int[0];
		data.vehicles = Vehicles();
		// The first entry of each of these lists costs 0, so the first body color, rim color, rim
		// and tire are free.
		data.bodyColors = new BodyColor[] { Paint("Racing Red", 0, Color.red), Paint("Midnight Blue", 3000, Color.blue) };
		data.rimColors = new RimColor[] { RimPaint("Silver", 0, Color.gray), RimPaint("Gloss Black", 2000, Color.black) };
		data.rims = Rims();
		data.tires = Tires();
		// Each upgrade line has two stages. In every line the second stage doubles the first's
		// percentage and costs more.
		data.enginePerformances = new EnginePerformance[] { new EnginePerformance { name = "Engine Stage 1", percentage = 10, cost = 10000 }, new EnginePerformance { name = "Engine Stage 2", percentage = 20, cost = 25000 } };
		data.turboPerformances = new TurboPerformance[] { new TurboPerformance { name = "Turbo Stage 1", percentage = 20, cost = 12000 }, new TurboPerformance { name = "Turbo Stage 2", percentage = 40, cost = 30000 } };
		data.firmwarePerformances = new FirmwarePerformance[] { new FirmwarePerformance { name = "ECU Map 1", percentage = 5, cost = 6000 }, new FirmwarePerformance { name = "ECU Map 2", percentage = 10, cost = 15000 } };
		data.airIntakePerformances = new AirIntakePerformance[] { new AirIntakePerformance { name = "Air Filter", percentage = 3, cost = 3000 }, new AirIntakePerformance { name = "Cold Air Intake", percentage = 6, cost = 8000 } };
		data.exhaustPerformances = new ExhaustPerformance[] { new ExhaustPerformance { name = "Sport Exhaust", percentage = 4, cost = 4000 }, new ExhaustPerformance { name = "Race Exhaust", percentage = 8, cost = 11000 } };
		data.weightRedPerformances = new WeightRedPerformance[] { new WeightRedPerformance { name = "Light Seats", percentage = 5, cost = 5000 }, new WeightRedPerformance { name = "Carbon Panels", percentage = 10, cost = 14000 } };
		data.suspHeightPerformances = new SuspHeightPerformance[] { new SuspHeightPerformance { name = "Lowering Springs", percentage = 10, cost = 5000 }, new SuspHeightPerformance { name = "Coilovers", percentage = 20, cost = 12000 } };
		data.shiftTimePerformances = new ShiftTimePerformances[] { new ShiftTimePerformances { name = "Short Shifter", percentage = 20, cost = 4000 }, new ShiftTimePerformances { name = "Sequential Box", percentage = 40, cost = 20000 } };
		// The drift tire has less rear grip than front grip (0.9 and 0.85 against 1). The slick
		// has 1.1 on all four values.
		data.tireTypes = new TireType[] {
			new TireType { name = "Drift", frontForwardGrip = 1f, frontSidewaysGrip = 1f, rearForwardGrip = 0.9f, rearSidewaysGrip = 0.85f },
			new TireType { name = "Slick", frontForwardGrip = 1.1f, frontSidewaysGrip = 1.1f, rearForwardGrip = 1.1f, rearSidewaysGrip = 1.1f }
		};
		data.tracks = Tracks();
		// Rookie starts unlocked. Pro starts locked and names bronze as the minimum cup from the
		// championship before it. Each stage's point thresholds fall from gold to silver to
		// bronze.
		data.championships = new Championship[] {
			new Championship { locked = false, name = "Rookie", cup = Championship.Medal.none, minCupForPrevChampToUnlock = Championship.Medal.none,
				tracks = new Championship.Track[] { Stage(1, 60000, 40000, 20000), Stage(2, 70000, 45000, 25000) } },
			new Championship { locked = true, name = "Pro", cup = Championship.Medal.none, minCupForPrevChampToUnlock = Championship.Medal.bronze,
				tracks = new Championship.Track[] { Stage(2, 150000, 100000, 60000), Stage(1, 140000, 90000, 50000) } }
		};
	}

	/// <summary>
	/// Each call builds a fresh array of the same three tracks. The training ground is free, runs
	/// one lap and allows freeride. Mountain Pass is locked, costs 40000 and runs in the inverse
	/// direction.
	/// </summary>
	static Track[] Tracks() {
		return new Track[] {
			new Track { locked = false, name = "Training Ground", spriteName = "Track_Training", id = "training", time = "", cost = 0, trainingTrack = true, freerideMode = true, numberOfLaps = 1, levelIndex = 2 },
			new Track { locked = false, name = "Harbor Docks", spriteName = "Track_Docks", id = "docks", time = "", cost = 0, numberOfLaps = 2, timeLimitForBonus = 100, levelIndex = 3 },
			new Track { locked = true, name = "Mountain Pass", spriteName = "Track_Mountain", id = "mountain", time = "", cost = 40000, numberOfLaps = 2, timeLimitForBonus = 120, inverseDirection = true, levelIndex = 4 }
		};
	}

	static Vehicle[] Vehicles() {
		// Only the first car is owned. The 150000 starting cash covers the 60000 car but not the
		// 250000 one.
		return new Vehicle[] { Car(0, "s15", 0, true), Car(1, "supra", 60000, false), Car(2, "rx7", 250000, false) };
	}

	static Rim[] Rims() {
		// Rim 1 is free and has a caliper. Rim 2 costs 8000, has no caliper and uses rim color
		// index 1.
		return new Rim[] { Rims(1, "Stock Rims", 0, 0), Rims(2, "Sport Rims", 8000, 1) };
	}

	static Tire[] Tires() {
		return new Tire[] {
			new Tire { texturePath = "Tires/Tire01", texturePathSlick = "Tires/Tire01_Slick", name = "Street Tires", cost = 0 },
			new Tire { texturePath = "Tires/Tire02", texturePathSlick = "Tires/Tire02_Slick", name = "Sport Tires", cost = 4000 }
		};
	}

	/// <summary>
	/// Every car starts with one default-constructed owned entry for body color, vinyl, rim and
	/// tire, and with no upgrades. Only the owned flag differs between cars.
	/// </summary>
	static Vehicle Car(int index, string id, int cost, bool owned) {
		string path = PrefabPath(index);
		Customizations c = new Customizations {
			owned = owned,
			ownedBodyColors = new OwnedBodyColor[] { new OwnedBodyColor() },
			ownedVinyls = new OwnedVinyl[] { new OwnedVinyl() },
			ownedRims = new OwnedRim[] { new OwnedRim() },
			ownedTires = new OwnedTire[] { new OwnedTire() },
			ownedEnginePerformances = new OwnedEnginePerformance[0],
			ownedTurboPerformances = new OwnedTurboPerformance[0],
			ownedFirmwarePerformances = new OwnedFirmwarePerformance[0],
			ownedAirIntakePerformances = new OwnedAirIntakePerformance[0],
			ownedExhaustPerformances = new OwnedExhaustPerformance[0],
			ownedWeightRedPerformances = new OwnedWeightRedPerformance[0],
			ownedSuspHeightPerformances = new OwnedSuspHeightPerformance[0],
			ownedShiftTimePerformances = new OwnedShiftTimePerformance[0],
			isLastSelectionBodyColor = true,
			selectedGearRatios = new float[0]
		};
		// The body and vinyl texture paths extend the prefab path, as in "Vehicles/A1_B_Body" and
		// "Vehicles/A1_B_Vinyl01". The best results hold one entry per track, in track order, with
		// the track's name and id.
		return new Vehicle {
			prefabPath = path, name = CarNames[index], id = id, cost = cost,
			originalGearRatios = new float[0],
			vinyls = new Vinyl[] { Decal(path, 1, "Stripes", 0), Decal(path, 2, "Flames", 5000) },
			texturePathBodyColor = path + "_Body",
			cameraPosRot = new CameraPosRot { cameraPosition = new CameraPosRot.CameraPosition(0f, 1.2f, 5.5f), cameraEulerAngles = new CameraPosRot.CameraEulerAngles(10f, 200f, 0f) },
			customizations = c,
			tracksBestResult = System.Array.ConvertAll(Tracks(), t => new TrackBestResult { name = t.name, id = t.id })
		};
	}

	static Vinyl Decal(string path, int n, string name, int cost) {
		return new Vinyl { texturePath = path + "_Vinyl0" + n, name = name, cost = cost,
			sbodyColor1 = new SerializableColor(Color.white), sbodyColor2 = new SerializableColor(Color.red), sbodyColor3 = new SerializableColor(Color.black) };
	}

	static BodyColor Paint(string name, int cost, Color color) {
		return new BodyColor { sbodyColor = new SerializableColor(color), sspecularColor = new SerializableColor(Color.white),
			specularIntensity = 0.5f, specularSharpness = 8f, fresnelStrenght = 0.4f, name = name, cost = cost };
	}

	static RimColor RimPaint(string name, int cost, Color color) {
		return new RimColor { sdiffuseColor = new SerializableColor(color), sspecularColor = new SerializableColor(Color.white),
			specularIntensity = 0.8f, specularSharpness = 16f, fresnelStrenght = 0.2f, name = name, cost = cost };
	}

	static Rim Rims(int n, string name, int cost, int color) {
		// n = 2 gives "Rims/Rim02", followed by the suffixes "_Material", "_TireMaterial", "_Left"
		// and "_Right".
		string path = "Rims/Rim0" + n;
		return new Rim { rimMaterialPath = path + "_Material", tireMaterialPath = path + "_TireMaterial", leftRimMeshPath = path + "_Left",
			rightRimMeshPath = path + "_Right", indexColor = color, name = name, cost = cost, hasCaliper = n == 1, radius = 0.32f };
	}

	static Championship.Track Stage(int track, int gold, int silver, int bronze) {
		return new Championship.Track { index = track, medal = Championship.Medal.none, minimumPointsForGold = gold, minimumPointsForSilver = silver, minimumPointsForBronze = bronze };
	}

	// The blank art that the scripts load by these paths.
	public static void RegisterArt() {
		Texture("Textures/Splash");
		Texture("Textures/Loading01");
		Texture("Textures/Loading02");
		// Each car adds one body texture and two vinyl textures, nine textures for the three cars.
		foreach (Vehicle v in Vehicles()) {
			Texture(v.texturePathBodyColor);
			foreach (Vinyl vinyl in v.vinyls) Texture(vinyl.texturePath);
		}
		foreach (Tire tire in Tires()) { Texture(tire.texturePath); Texture(tire.texturePathSlick); }
		foreach (Rim rim in Rims()) {
			// Each rim adds two materials named "rim" and "tire" and two meshes named after their
			// paths.
			Resources.Register(rim.rimMaterialPath, new Material(Shader.Find("Specular")) { name = "rim" });
			Resources.Register(rim.tireMaterialPath, new Material(Shader.Find("Diffuse")) { name = "tire" });
			Resources.Register(rim.leftRimMeshPath, new Mesh { name = rim.leftRimMeshPath });
			Resources.Register(rim.rightRimMeshPath, new Mesh { name = rim.rightRimMeshPath });
		}
	}

	static void Texture(string path) {
		// Each blank texture is 4 by 4 and named after the path it is registered under.
		Resources.Register(path, new Texture2D(4, 4) { name = path });
	}
}
