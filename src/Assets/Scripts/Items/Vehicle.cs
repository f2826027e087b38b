using UnityEngine;
using System.IO;

[System.Serializable]
public class CameraPosRot
{
    [System.Serializable]
    public class CameraPosition
    {
        public float x;
        public float y;
        public float z;

        public CameraPosition(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
    }

    [System.Serializable]
    public class CameraEulerAngles
    {
        public float x;
        public float y;
        public float z;

        public CameraEulerAngles(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
    }

    public CameraPosition cameraPosition;
    public CameraEulerAngles cameraEulerAngles;
}

/// <summary>
/// Vehicle.
/// </summary>
[System.Serializable]
public class Vehicle
{
	public bool onlyInPaidVersion = false;
	public string prefabPath;
    public string name;
    public string id;
	public int cost;
	public int actualMaxPower;
	public int actualMaxTorque;
	public float originalWeight;
	public float originalSuspHeight;
	public float originalFrontCamber;
	public float originalRearCamber;
	public float originalSteeringAngle;
	public float originalWeightDistr;
	public float[] originalGearRatios;
	public float originalFinalRatio;
	public float originalShiftTime;
	public float originalFrontForwardGrip;
	public float originalFrontSidewaysGrip;
	public float originalRearForwardGrip;
	public float originalRearSidewaysGrip;
	public int turboChargerCost = 50000;
	public Vinyl[] vinyls;
	public string texturePathBodyColor;
	public float maxRaceTimePercentageToAdd;
	public CameraPosRot cameraPosRot;
	public float positionShiftZ;
	public float distanceMinShift;
	public Customizations customizations;
	public TrackBestResult[] tracksBestResult;

	public static void WriteToStream (Vehicle vehicle, Stream where)
	{
		// para poder escribir en un stream como si se tratara de un archivo:
		BinaryWriter writer = new BinaryWriter (where);

		// escribimos el contenido del vehículo en el stream que se ha recibido como parámetro:

        Customizations.WriteToStream(vehicle.customizations, writer);

        // primero cuantos resultados de tracks tiene guardados y luego los datos de cada uno:
        writer.Write(vehicle.tracksBestResult.Length);
        for (int j = 0; j < vehicle.tracksBestResult.Length; j++)
        {
            TrackBestResult.WriteToStream(vehicle.tracksBestResult[j], writer);
        }
	}
	
	
	// lee el vehículo de un stream
	public static Vehicle ReadFromStream (Stream from)
	{
		// wrapper para el stream recibido:
		BinaryReader reader = new BinaryReader (from);

        Vehicle vehicle = new Vehicle();

        vehicle.customizations = Customizations.ReadFromStream(reader);

        // lectura de los tracksBestResult:
        vehicle.tracksBestResult = new TrackBestResult[reader.ReadInt32()];
        for (int j = 0; j < vehicle.tracksBestResult.Length; j++)
        {
            vehicle.tracksBestResult[j] = TrackBestResult.ReadFromStream(reader);
        }
	
		return vehicle;
	}
	
	
	// para poder guardar el vehículo en un array en lugar de en un stream
	public static string Serialize (Vehicle vehicle)
	{
		MemoryStream data = new MemoryStream ();
		WriteToStream (vehicle, data);
		Debug.Log("vehicle successfully serialized");
		return System.Convert.ToBase64String (data.ToArray ());
	}


	// para deserializar el vehículo
	public static Vehicle Deserialize (string serializedData)
	{
		MemoryStream data = new MemoryStream (System.Convert.FromBase64String (serializedData));
		Vehicle vehicle = ReadFromStream (data);
		Debug.Log("vehicle successfully deserialized");
		return vehicle;
	}
}
