using UnityEngine;
using System.IO;

/// <summary>
/// Championship.
/// </summary>
[System.Serializable]
public class Championship
{
	public enum Medal
	{
		none,
		bronze,
		silver,
		gold
	}

	[System.Serializable]
	public class Track
	{
		public int index;
		public Medal medal;
		public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt maxPoints = 0;
		public int minimumPointsForGold;
		public int minimumPointsForSilver;
		public int minimumPointsForBronze;

		public static void WriteToStream (Track track, BinaryWriter writer)
		{
			writer.Write (track.index);
			writer.Write ((int)track.medal);
			writer.Write (track.minimumPointsForGold);
			writer.Write (track.minimumPointsForSilver);
			writer.Write (track.minimumPointsForBronze);
			writer.Write ((int)track.maxPoints);
		}

		public static Track ReadFromStream (BinaryReader reader)
		{
			Track track = new Track () {
				index = reader.ReadInt32 (),
				medal = (Medal)reader.ReadInt32 (),
				minimumPointsForGold = reader.ReadInt32 (),
				minimumPointsForSilver = reader.ReadInt32 (),
				minimumPointsForBronze = reader.ReadInt32 (),
				maxPoints = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)reader.ReadInt32 ()
			};

			return track;
		}
	};

	public bool locked;
	public bool onlyInPaidVersion = false;
	public string name;
	public Medal cup;
	public Medal minCupForPrevChampToUnlock;
	public Track[] tracks;



	// escribe el objeto en un stream
	public static void WriteToStream (Championship championship, Stream where)
	{
		// para poder escribir en un stream como si se tratara de un archivo:
		BinaryWriter writer = new BinaryWriter (where);
		
		// escribimos el contenido del campeonato en el stream que se ha recibido como parámetro:
		writer.Write (championship.locked);
		writer.Write (championship.onlyInPaidVersion);
		writer.Write (championship.name);
		writer.Write ((int)championship.cup);
		writer.Write ((int)championship.minCupForPrevChampToUnlock);
	
		// primero guardamos cuantas tracks tiene y luego los datos de cada uno:
		writer.Write (championship.tracks.Length);
		for (int j = 0; j < championship.tracks.Length; j++) {
			Track.WriteToStream (championship.tracks [j], writer);
		}
	}


	// lee el objeto de un stream
	public static Championship ReadFromStream (Stream from)
	{
		// wrapper para el stream recibido:
		BinaryReader reader = new BinaryReader (from);
		
		// "reparadores" del objeto:
		Championship championship = new Championship ();
		championship.locked = reader.ReadBoolean ();
		championship.onlyInPaidVersion = reader.ReadBoolean ();
		championship.name = reader.ReadString ();
		championship.cup = (Medal)reader.ReadInt32 ();
		championship.minCupForPrevChampToUnlock = (Medal)reader.ReadInt32 ();
		
		// lectura de las tracks:
		championship.tracks = new Track[reader.ReadInt32 ()];
		for (int j = 0; j < championship.tracks.Length; j++) {
			championship.tracks [j] = Track.ReadFromStream (reader);
		}
		
		return championship;
	}
	

	// para poder guardar el objeto en un array en lugar de en un stream
	public static string Serialize (Championship championship)
	{
		MemoryStream data = new MemoryStream ();
		WriteToStream (championship, data);
		Debug.Log("championship successfully serialized");
		return System.Convert.ToBase64String (data.ToArray ());
	}
	
	
	// para deserializar el objeto
	public static Championship Deserialize (string serializedData)
	{
		MemoryStream data = new MemoryStream (System.Convert.FromBase64String (serializedData));
		Championship championship = ReadFromStream (data);
		Debug.Log("championship successfully deserialized");
		return championship;
	}
}
