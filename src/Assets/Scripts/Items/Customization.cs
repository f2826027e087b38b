using UnityEngine;
using System.IO;

/// <summary>
/// Customization.
/// </summary>
[System.Serializable]
public class Customizations
{
    public bool owned;
    public bool isTurboAfterMarket = false;
    public float turboPressureIncrease = 0.0f;
    public float engineMultiplier;
    public float firmwareMultiplier;
    public float airIntakeMultiplier;
    public float exhaustMultiplier;
    public float weightRedMultiplier;
    public float suspHeightMultiplier;
    public float shiftTimeMultiplier;

    // Available options to buy for the user
    public OwnedBodyColor[] ownedBodyColors = new OwnedBodyColor[1];
	public OwnedVinyl[] ownedVinyls = new OwnedVinyl[1];
    public OwnedRim[] ownedRims = new OwnedRim[1];
    public OwnedTire[] ownedTires = new OwnedTire[1];
	public OwnedEnginePerformance[] ownedEnginePerformances = new OwnedEnginePerformance[1];
	public OwnedTurboPerformance[] ownedTurboPerformances = new OwnedTurboPerformance[1];
	public OwnedFirmwarePerformance[] ownedFirmwarePerformances = new OwnedFirmwarePerformance[1];
	public OwnedAirIntakePerformance[] ownedAirIntakePerformances = new OwnedAirIntakePerformance[1];
	public OwnedExhaustPerformance[] ownedExhaustPerformances = new OwnedExhaustPerformance[1];
	public OwnedWeightRedPerformance[] ownedWeightRedPerformances = new OwnedWeightRedPerformance[1];
	public OwnedSuspHeightPerformance[] ownedSuspHeightPerformances = new OwnedSuspHeightPerformance[1];
	public OwnedShiftTimePerformance[] ownedShiftTimePerformances = new OwnedShiftTimePerformance[1];

	public int selectedBodyColor;
	public bool isLastSelectionBodyColor = false;
	public int selectedVinyl;
	public int selectedRim;
	public int selectedTire;
	public float selectedFrontCamberFactor = -1.0f;
	public float selectedRearCamberFactor = -1.0f;
	public float selectedSteeringAngleFactor = 0.5f;
	public float selectedWeightDistrFactor = -1.0f;
	public float[] selectedGearRatios;
	public float selectedFinalRatio = -1.0f;
	public int selectedEnginePerf;
	public int selectedTurboPerf;
	public int selectedFirmwarePerf;
	public int selectedAirIntakePerf;
	public int selectedExhaustPerf;
	public int selectedWeightRedPerf;
	public int selectedSuspHeightPerf;
	public int selectedShiftTimePerf;
	public int selectedTireTypeIndex;

	public static void WriteToStream (Customizations customizations, BinaryWriter writer)
	{
		writer.Write (customizations.owned);
        writer.Write(customizations.isTurboAfterMarket);
        writer.Write(customizations.isLastSelectionBodyColor);
        writer.Write (customizations.turboPressureIncrease);
        writer.Write (customizations.engineMultiplier);
		writer.Write (customizations.firmwareMultiplier);
		writer.Write (customizations.airIntakeMultiplier);
		writer.Write (customizations.exhaustMultiplier);
		writer.Write (customizations.weightRedMultiplier);
		writer.Write (customizations.suspHeightMultiplier);
		writer.Write (customizations.shiftTimeMultiplier);

		// primero cuantos vinilos tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedVinyls.Length);
		for (int j = 0; j < customizations.ownedVinyls.Length; j++) {
			OwnedVinyl.WriteToStream (customizations.ownedVinyls [j], writer);
		}
		writer.Write (customizations.selectedVinyl);
		
		// primero cuantos bodyColors tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedBodyColors.Length);
		for (int j = 0; j < customizations.ownedBodyColors.Length; j++) {
			OwnedBodyColor.WriteToStream (customizations.ownedBodyColors [j], writer);
		}
		writer.Write (customizations.selectedBodyColor);
		
		// primero cuantos rims tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedRims.Length);
		for (int j = 0; j < customizations.ownedRims.Length; j++) {
			OwnedRim.WriteToStream (customizations.ownedRims [j], writer);
		}
		writer.Write (customizations.selectedRim);

		// primero cuantos tires tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedTires.Length);
		for (int j = 0; j < customizations.ownedTires.Length; j++) {
			OwnedTire.WriteToStream (customizations.ownedTires [j], writer);
		}
		writer.Write (customizations.selectedTire);
		
		// primero cuantos engine performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedEnginePerformances.Length);
		for (int j = 0; j < customizations.ownedEnginePerformances.Length; j++) {
			OwnedEnginePerformance.WriteToStream (customizations.ownedEnginePerformances [j], writer);
		}
		writer.Write (customizations.selectedEnginePerf);
		
		// primero cuantos turbo performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedTurboPerformances.Length);
		for (int j = 0; j < customizations.ownedTurboPerformances.Length; j++) {
			OwnedTurboPerformance.WriteToStream (customizations.ownedTurboPerformances [j], writer);
		}
		writer.Write (customizations.selectedTurboPerf);
		
		// primero cuantos firmware performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedFirmwarePerformances.Length);
		for (int j = 0; j < customizations.ownedFirmwarePerformances.Length; j++) {
			OwnedFirmwarePerformance.WriteToStream (customizations.ownedFirmwarePerformances [j], writer);
		}
		writer.Write (customizations.selectedFirmwarePerf);
		
		// primero cuantos airIntake performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedAirIntakePerformances.Length);
		for (int j = 0; j < customizations.ownedAirIntakePerformances.Length; j++) {
			OwnedAirIntakePerformance.WriteToStream (customizations.ownedAirIntakePerformances [j], writer);
		}
		writer.Write (customizations.selectedAirIntakePerf);
		
		// primero cuantos exhaust performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedExhaustPerformances.Length);
		for (int j = 0; j < customizations.ownedExhaustPerformances.Length; j++) {
			OwnedExhaustPerformance.WriteToStream (customizations.ownedExhaustPerformances [j], writer);
		}
		writer.Write (customizations.selectedExhaustPerf);
		
		// primero cuantos weightRed performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedWeightRedPerformances.Length);
		for (int j = 0; j < customizations.ownedWeightRedPerformances.Length; j++) {
			OwnedWeightRedPerformance.WriteToStream (customizations.ownedWeightRedPerformances [j], writer);
		}
		writer.Write (customizations.selectedWeightRedPerf);
		
		// primero cuantos suspHeight performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedSuspHeightPerformances.Length);
		for (int j = 0; j < customizations.ownedSuspHeightPerformances.Length; j++) {
			OwnedSuspHeightPerformance.WriteToStream (customizations.ownedSuspHeightPerformances [j], writer);
		}
		writer.Write (customizations.selectedSuspHeightPerf);
		
		// primero cuantos shift time performances tiene guardados y luego los datos de cada uno:
		writer.Write (customizations.ownedShiftTimePerformances.Length);
		for (int j = 0; j < customizations.ownedShiftTimePerformances.Length; j++) {
			OwnedShiftTimePerformance.WriteToStream (customizations.ownedShiftTimePerformances [j], writer);
		}
		writer.Write (customizations.selectedShiftTimePerf);
		
		writer.Write (customizations.selectedFrontCamberFactor);
		writer.Write (customizations.selectedRearCamberFactor);
		writer.Write (customizations.selectedSteeringAngleFactor);
		writer.Write (customizations.selectedWeightDistrFactor);
		writer.Write (customizations.selectedGearRatios.Length);
		for (int j = 0; j < customizations.selectedGearRatios.Length; j++) {
			writer.Write (customizations.selectedGearRatios [j]);
		}
		writer.Write (customizations.selectedFinalRatio);

		writer.Write (customizations.selectedTireTypeIndex);
	}
	
	
	// lee el customize de un stream
	public static Customizations ReadFromStream (BinaryReader reader)
	{
		Customizations customizations = new Customizations ();
		customizations.owned = reader.ReadBoolean ();
        customizations.isTurboAfterMarket = reader.ReadBoolean();
        customizations.isLastSelectionBodyColor = reader.ReadBoolean();
        customizations.turboPressureIncrease = reader.ReadSingle ();
        customizations.engineMultiplier = reader.ReadSingle ();
		customizations.firmwareMultiplier = reader.ReadSingle ();
		customizations.airIntakeMultiplier = reader.ReadSingle ();
		customizations.exhaustMultiplier = reader.ReadSingle ();
		customizations.weightRedMultiplier = reader.ReadSingle ();
		customizations.suspHeightMultiplier = reader.ReadSingle ();
		customizations.shiftTimeMultiplier = reader.ReadSingle ();

		// lectura de las vinilos:
		customizations.ownedVinyls = new OwnedVinyl[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedVinyls.Length; i++) {
			customizations.ownedVinyls [i] = OwnedVinyl.ReadFromStream (reader);
		}
		customizations.selectedVinyl = reader.ReadInt32 ();
		
		// lectura de las bodyColors:
		customizations.ownedBodyColors = new OwnedBodyColor[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedBodyColors.Length; i++) {
			customizations.ownedBodyColors [i] = OwnedBodyColor.ReadFromStream (reader);
		}
		customizations.selectedBodyColor = reader.ReadInt32 ();
		
		// lectura de las rims:
		customizations.ownedRims = new OwnedRim[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedRims.Length; i++) {
			customizations.ownedRims [i] = OwnedRim.ReadFromStream (reader);
		}
		customizations.selectedRim = reader.ReadInt32 ();

		// lectura de las tires:
		customizations.ownedTires = new OwnedTire[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedTires.Length; i++) {
			customizations.ownedTires [i] = OwnedTire.ReadFromStream (reader);
		}
		customizations.selectedTire = reader.ReadInt32 ();
		
		// lectura de las enginePerformances:
		customizations.ownedEnginePerformances = new OwnedEnginePerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedEnginePerformances.Length; i++) {
			customizations.ownedEnginePerformances [i] = OwnedEnginePerformance.ReadFromStream (reader);
		}
		customizations.selectedEnginePerf = reader.ReadInt32 ();
		
		// lectura de las turboPerformances:
		customizations.ownedTurboPerformances = new OwnedTurboPerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedTurboPerformances.Length; i++) {
			customizations.ownedTurboPerformances [i] = OwnedTurboPerformance.ReadFromStream (reader);
		}
		customizations.selectedTurboPerf = reader.ReadInt32 ();
		
		// lectura de las firmwarePerformances:
		customizations.ownedFirmwarePerformances = new OwnedFirmwarePerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedFirmwarePerformances.Length; i++) {
			customizations.ownedFirmwarePerformances [i] = OwnedFirmwarePerformance.ReadFromStream (reader);
		}
		customizations.selectedFirmwarePerf = reader.ReadInt32 ();

		// lectura de las airIntakePerformances:
		customizations.ownedAirIntakePerformances = new OwnedAirIntakePerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedAirIntakePerformances.Length; i++) {
			customizations.ownedAirIntakePerformances [i] = OwnedAirIntakePerformance.ReadFromStream (reader);
		}
		customizations.selectedAirIntakePerf = reader.ReadInt32 ();
		
		// lectura de las exhaustPerformances:
		customizations.ownedExhaustPerformances = new OwnedExhaustPerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedExhaustPerformances.Length; i++) {
			customizations.ownedExhaustPerformances [i] = OwnedExhaustPerformance.ReadFromStream (reader);
		}
		customizations.selectedExhaustPerf = reader.ReadInt32 ();
		
		// lectura de las weightRedPerformances:
		customizations.ownedWeightRedPerformances = new OwnedWeightRedPerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedWeightRedPerformances.Length; i++) {
			customizations.ownedWeightRedPerformances [i] = OwnedWeightRedPerformance.ReadFromStream (reader);
		}
		customizations.selectedWeightRedPerf = reader.ReadInt32 ();
		
		// lectura de las suspHeightPerformances:
		customizations.ownedSuspHeightPerformances = new OwnedSuspHeightPerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedSuspHeightPerformances.Length; i++) {
			customizations.ownedSuspHeightPerformances [i] = OwnedSuspHeightPerformance.ReadFromStream (reader);
		}
		customizations.selectedSuspHeightPerf = reader.ReadInt32 ();
		
		// lectura de las shiftTimePerformances:
		customizations.ownedShiftTimePerformances = new OwnedShiftTimePerformance[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.ownedShiftTimePerformances.Length; i++) {
			customizations.ownedShiftTimePerformances [i] = OwnedShiftTimePerformance.ReadFromStream (reader);
		}
		customizations.selectedShiftTimePerf = reader.ReadInt32 ();
	
		customizations.selectedFrontCamberFactor = reader.ReadSingle ();
		customizations.selectedRearCamberFactor = reader.ReadSingle ();
		customizations.selectedSteeringAngleFactor = reader.ReadSingle ();
		customizations.selectedWeightDistrFactor = reader.ReadSingle ();
		customizations.selectedGearRatios = new float[reader.ReadInt32 ()];
		for (int i = 0; i < customizations.selectedGearRatios.Length; i++) {
			customizations.selectedGearRatios [i] = reader.ReadSingle();
		}
		customizations.selectedFinalRatio = reader.ReadSingle ();
		
		customizations.selectedTireTypeIndex = reader.ReadInt32 ();
		return customizations;
	}
}

[System.Serializable]
public class OwnedVinyl
{
	public int indexVinyl;

	public static void WriteToStream (OwnedVinyl ownedVinyl, BinaryWriter writer)
	{
		writer.Write(ownedVinyl.indexVinyl);
	}
	
	
	// lee el objeto de un stream
	public static OwnedVinyl ReadFromStream (BinaryReader reader)
	{
		OwnedVinyl ownedVinyl = new OwnedVinyl();
		ownedVinyl.indexVinyl = reader.ReadInt32 ();
		return ownedVinyl;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedBodyColor
{
	public int indexBodyColor;

	public static void WriteToStream (OwnedBodyColor ownedBodyColor, BinaryWriter writer)
	{
		writer.Write(ownedBodyColor.indexBodyColor);
	}
	
	
	// lee el objeto de un stream
	public static OwnedBodyColor ReadFromStream (BinaryReader reader)
	{
		OwnedBodyColor ownedBodyColor = new OwnedBodyColor();
		ownedBodyColor.indexBodyColor = reader.ReadInt32 ();
		return ownedBodyColor;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedRim
{
	public int indexRim;
	public string indexColors = "0";
	public int selectedRimColor;
	
	public static void WriteToStream (OwnedRim ownedRim, BinaryWriter writer)
	{
		writer.Write(ownedRim.indexRim);
		writer.Write(ownedRim.indexColors);
		writer.Write(ownedRim.selectedRimColor);
	}
	
	
	// lee el objeto de un stream
	public static OwnedRim ReadFromStream (BinaryReader reader)
	{
		OwnedRim ownedRim = new OwnedRim();
		ownedRim.indexRim = reader.ReadInt32 ();
		ownedRim.indexColors = reader.ReadString ();
		ownedRim.selectedRimColor = reader.ReadInt32 ();
		return ownedRim;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedTire
{
	public int indexTire;
	
	public static void WriteToStream (OwnedTire ownedTire, BinaryWriter writer)
	{
		writer.Write(ownedTire.indexTire);
	}
	
	
	// lee el objeto de un stream
	public static OwnedTire ReadFromStream (BinaryReader reader)
	{
		OwnedTire ownedTire = new OwnedTire();
		ownedTire.indexTire = reader.ReadInt32 ();
		return ownedTire;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedEnginePerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedEnginePerformance ownedEnginePerformance, BinaryWriter writer)
	{
		writer.Write(ownedEnginePerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedEnginePerformance ReadFromStream (BinaryReader reader)
	{
		OwnedEnginePerformance ownedEnginePerformance = new OwnedEnginePerformance();
		ownedEnginePerformance.indexPerf = reader.ReadInt32 ();
		return ownedEnginePerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedTurboPerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedTurboPerformance ownedTurboPerformance, BinaryWriter writer)
	{
		writer.Write(ownedTurboPerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedTurboPerformance ReadFromStream (BinaryReader reader)
	{
		OwnedTurboPerformance ownedTurboPerformance = new OwnedTurboPerformance();
		ownedTurboPerformance.indexPerf = reader.ReadInt32 ();
		return ownedTurboPerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedFirmwarePerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedFirmwarePerformance ownedFirmwarePerformance, BinaryWriter writer)
	{
		writer.Write(ownedFirmwarePerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedFirmwarePerformance ReadFromStream (BinaryReader reader)
	{
		OwnedFirmwarePerformance ownedFirmwarePerformance = new OwnedFirmwarePerformance();
		ownedFirmwarePerformance.indexPerf = reader.ReadInt32 ();
		return ownedFirmwarePerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedAirIntakePerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedAirIntakePerformance ownedAirIntakePerformance, BinaryWriter writer)
	{
		writer.Write(ownedAirIntakePerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedAirIntakePerformance ReadFromStream (BinaryReader reader)
	{
		OwnedAirIntakePerformance ownedAirIntakePerformance = new OwnedAirIntakePerformance();
		ownedAirIntakePerformance.indexPerf = reader.ReadInt32 ();
		return ownedAirIntakePerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedExhaustPerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedExhaustPerformance ownedExhaustPerformance, BinaryWriter writer)
	{
		writer.Write(ownedExhaustPerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedExhaustPerformance ReadFromStream (BinaryReader reader)
	{
		OwnedExhaustPerformance ownedExhaustPerformance = new OwnedExhaustPerformance();
		ownedExhaustPerformance.indexPerf = reader.ReadInt32 ();
		return ownedExhaustPerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedWeightRedPerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedWeightRedPerformance ownedWeightRedPerformance, BinaryWriter writer)
	{
		writer.Write(ownedWeightRedPerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedWeightRedPerformance ReadFromStream (BinaryReader reader)
	{
		OwnedWeightRedPerformance ownedWeightRedPerformance = new OwnedWeightRedPerformance();
		ownedWeightRedPerformance.indexPerf = reader.ReadInt32 ();
		return ownedWeightRedPerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedSuspHeightPerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedSuspHeightPerformance ownedSuspHeightPerformance, BinaryWriter writer)
	{
		writer.Write(ownedSuspHeightPerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedSuspHeightPerformance ReadFromStream (BinaryReader reader)
	{
		OwnedSuspHeightPerformance ownedSuspHeightPerformance = new OwnedSuspHeightPerformance();
		ownedSuspHeightPerformance.indexPerf = reader.ReadInt32 ();
		return ownedSuspHeightPerformance;
	}
}

//-------------------------------------------------------------------------

[System.Serializable]
public class OwnedShiftTimePerformance
{
	public int indexPerf;

	public static void WriteToStream (OwnedShiftTimePerformance ownedShiftTimePerformance, BinaryWriter writer)
	{
		writer.Write(ownedShiftTimePerformance.indexPerf);
	}
	
	
	// lee el objeto de un stream
	public static OwnedShiftTimePerformance ReadFromStream (BinaryReader reader)
	{
		OwnedShiftTimePerformance ownedShiftTimePerformance = new OwnedShiftTimePerformance();
		ownedShiftTimePerformance.indexPerf = reader.ReadInt32 ();
		return ownedShiftTimePerformance;
	}
}

/// <summary>
/// Others classes for config.
/// </summary>
[System.Serializable]
public class Vinyl
{
	public string texturePath;  // texture to apply on vehicle

	public SerializableColor sbodyColor1 = null;  // Random bodycolor1 for this vehicle

	public SerializableColor sbodyColor2 = null;  // Random bodycolor2 for this vehicle

	public SerializableColor sbodyColor3 = null;  // Random bodycolor3 for this vehicle

	public string name;         // Vinyl name

	public int cost;           // Vinyl cost
}

[System.Serializable]
public class BodyColor
{
	public SerializableColor sbodyColor = null;    // Vehicle color to apply

	public SerializableColor sspecularColor = null; // Vehicle specular color to apply

	public float specularIntensity    = 0.0f;   // Vehicle specular intensity to apply

	public float specularSharpness    = 0.0f;   // Vehicle specular sharpness to apply    

	public float fresnelStrenght      = 0.0f;     // Vehicle fresnel strenght to apply 

    public float bodyColorMutliplier = 1.0f;    // for alike components

	public string name;                 // Body color displayed name

	public int cost;                    // Body color cost
}

[System.Serializable]
public class RimColor
{
	public SerializableColor sdiffuseColor = null;    // Rim diffuse color to apply
	
	public SerializableColor sspecularColor = null;   // Rim specular color to apply
	
	public float specularIntensity    = 0.0f;         // Rim specular intensity to apply
	
	public float specularSharpness    = 0.0f;         // Rim specular sharpness to apply    
	
	public float fresnelStrenght      = 0.0f;         // Rim fresnel strenght to apply 

    public float diffuseColorMutliplier = 1.0f;    // for alike components
	
	public string name;                               // Rim color displayed name
	
	public int cost;                                  // Rim color cost
}

[System.Serializable]
public class Rim
{
	public string rimMaterialPath;          // texture to apply on vehicle rim
	public string tireMaterialPath;          // texture to apply on vehicle tire
	public string leftRimMeshPath;          // rim mesh to apply on left rim
	public string rightRimMeshPath;         // rim mesh to apply on right rim

	public int indexColor = 0;               // Rim color inside rim color collection

	public string name;                // texture name

	public int cost;                   // texture cost

	public bool hasCaliper = true;	// True its caliper included
	public float radius = 0.32f;	// Rim radius (wheel are visible)
}

[System.Serializable]
public class Tire
{
	public string texturePath;          // Texture path
	public string texturePathSlick;	// Se ha añadido una textura distinta para los slicks
	public string name;                // Tire name
	public int cost;                   // Tire cost
}

//-------------------------------------------------------------------------

[System.Serializable]
public class EnginePerformance
{
	public string name;                 // Engine perf. name

	public float percentage;            // Engine perf. % to apply on vehicule engine power

	public int cost;                   // Engine cost
}

[System.Serializable]
public class TurboPerformance
{
	public string name;                 // Engine perf. name

	public float percentage;            // Engine perf. % to apply on vehicule engine power

	public int cost;                   // Engine cost
}

[System.Serializable]
public class FirmwarePerformance
{
	public string name;                 // Firmware perf. name

	public float percentage;            // Firmware perf. % to apply on vehicule engine power

	public int cost;                   // Firmware cost
}

[System.Serializable]
public class AirIntakePerformance
{
	public string name;                 // Air intake perf. name

	public float percentage;            // Air intake perf. % to apply on vehicule engine power

	public int cost;                   // Air intake cost
}

[System.Serializable]
public class ExhaustPerformance
{
	public string name;                 // Exhaust perf. name

	public float percentage;            // Exhaust perf. % to apply on vehicule engine power

	public int cost;                   // Exhaust cost
}

[System.Serializable]
public class WeightRedPerformance
{
	public string name;                 // Weight reduction perf. name

	public float percentage;            // Weight reduction perf. % to apply on vehicule engine power

	public int cost;                   // Weight reduction cost
}

[System.Serializable]
public class SuspHeightPerformance
{
	public string name;                 // Suspension Height perf. name

	public float percentage;            // Suspension Height perf. % to apply on vehicule engine power

	public int cost;                   // Suspension Height cost
}

[System.Serializable]
public class ShiftTimePerformances
{
	public string name;                 // Gear Shift Time perf. name

	public float percentage;            // Gear Shift Time perf. % to apply on vehicule engine power

	public int cost;                   // Gear Shift Time cost
}

[System.Serializable]
public class TireType
{
	public string name;                 // tire type name

	public float frontForwardGrip = 1.0f;  // front forward grip

	public float frontSidewaysGrip = 1.0f; // front sideways grip

	public float rearForwardGrip = 1.0f;   // rear forward grip

	public float rearSidewaysGrip = 1.0f; // rear sideways grip
}

//-------------------------------------------------------------------------

[System.Serializable]
public class SerializableColor
{
	// Methods.
	public SerializableColor (Color color)
	{
		R = color.r;
		G = color.g;
		B = color.b;
		A = color.a;
	}
	
	public Color GetColor ()
	{
		return new Color (R, G, B, A);
	}
	
	// Variables.
	public float R;
	public float G;
	public float B;
	public float A;
}
