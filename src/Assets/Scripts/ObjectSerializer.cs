/*
 * Turns a serializable object into Base64 text and back through one shared BinaryFormatter, so
 * binary data can be kept as a string; Deserialize expects text that Serialize produced.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine;

public static class ObjectSerializer
{
	private static BinaryFormatter binaryFormatter = new BinaryFormatter();

	public static string Serialize(object serializableObject)
	{
		var memoryStream = new MemoryStream();
		binaryFormatter.Serialize(memoryStream, serializableObject);
		var encodedData = Convert.ToBase64String(memoryStream.ToArray());
		
		Debug.Log ("ObjectSerializer successfully serialized " + serializableObject);
		
		return encodedData;
	}

	/// <summary>
	/// targetObject only labels the log message; the cast throws InvalidCastException when the
	/// stored type is not T.
	/// </summary>
	public static T Deserialize<T>(string serializedData, string targetObject)
	{
		var memoryStream = new MemoryStream(Convert.FromBase64String(serializedData));
		T t = (T)binaryFormatter.Deserialize(memoryStream);

		Debug.Log ("ObjectSerializer successfully deserialized " + targetObject);

		return t;
	}
}
