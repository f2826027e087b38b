/*
 * Holds a recorded replay (body positions and rotations, a list of wheel state for each wheel, car
 * state and four playback scalars) and converts it to and from a compact binary form.
 * WriteToStream and ReadFromStream must stay mirror images. Each list is written as an Int32 count
 * followed by its items field by field, and the scalars come last. Adding, removing or reordering
 * a field in one method without the other shifts every later read. Serialize and Deserialize wrap
 * that binary form in Base64 text so a replay can be kept as a string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[Serializable]
public class SnapShot
{
    public List<SerializableVector3> bodyPositions = new List<SerializableVector3>();
    public List<SerializableQuaternion> bodyRotations = new List<SerializableQuaternion>();
    /// <summary>
    /// One list per wheel; the array is not created here, so it must be assigned before
    /// WriteToStream, which reads its Length.
    /// </summary>
    public List<WheelValue>[] wheelValues;
    public List<CarValue> carValues = new List<CarValue>();
	
	public int snapShotsCount;
	public float playbackTime;
	public float startPlaybackShift;
	public int replayIndexC = -1;


    public static void WriteToStream(SnapShot snapShot, Stream @where)
    {
        // The writer is neither closed nor disposed, which leaves the caller's stream open after
        // writing.
        BinaryWriter writer = new BinaryWriter(@where);

        // The count comes first so the reader knows how many entries follow; each position adds 12
        // bytes (three 4-byte floats), so two positions take 4 + 24 = 28 bytes.
        writer.Write(snapShot.bodyPositions.Count);
        foreach (var v in snapShot.bodyPositions)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
        }


        writer.Write(snapShot.bodyRotations.Count);
        foreach (var v in snapShot.bodyRotations)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
            writer.Write(v.w);
        }

        // Wheel count, then for each wheel its own entry count followed by its entries.
        writer.Write(snapShot.wheelValues.Length);

        for (int i = 0; i < snapShot.wheelValues.Length; i++)
        {
            writer.Write(snapShot.wheelValues[i].Count);

            foreach (var v in snapShot.wheelValues[i])
            {
                // Round-tripping relies on these six fields and wheelVelo being floats and
                // materialIndex an Int32, since ReadFromStream reads them back with ReadSingle and
                // ReadInt32.
                writer.Write(v.compression);
                writer.Write(v.angularVelocity);
                writer.Write(v.steering);
                writer.Write(v.dynamicCamber);
                writer.Write(v.slipVelo);
                writer.Write(v.slipVeloSmoke);
                
                writer.Write(v.wheelVelo.x);
                writer.Write(v.wheelVelo.y);
                writer.Write(v.wheelVelo.z);

                writer.Write(v.materialIndex);
            }
        }

        writer.Write(snapShot.carValues.Count);

        foreach (var v in snapShot.carValues)
        {
            writer.Write(v.rpm);
            writer.Write(v.throttle);
            writer.Write(v.currentTurboPressure);
            writer.Write(v.blowOff);
            // gear is read back with ReadInt32 and every other car field with ReadSingle, so their
            // written types must match those sizes.
            writer.Write(v.gear);
            writer.Write(v.brake);

            writer.Write(v.velocity.x);
            writer.Write(v.velocity.y);
            writer.Write(v.velocity.z);

            writer.Write(v.angularVelocity.x);
            writer.Write(v.angularVelocity.y);
            writer.Write(v.angularVelocity.z);
        }
		
		// The scalar trailer is written after all lists, and ReadFromStream reads it last in this
		// same order.
		writer.Write(snapShot.snapShotsCount);
		writer.Write(snapShot.playbackTime);
		writer.Write(snapShot.startPlaybackShift);
		writer.Write(snapShot.replayIndexC);
    }

    public static SnapShot ReadFromStream(Stream from)
    {
        // Reads fields in exactly the order WriteToStream wrote them; a stream that ends early
        // makes BinaryReader throw EndOfStreamException.
        BinaryReader reader = new BinaryReader(from);

        SnapShot snapShot = new SnapShot();
        int bodyPositionsCount = reader.ReadInt32();
        snapShot.bodyPositions = new List<SerializableVector3>();

        for (int i = 0; i < bodyPositionsCount; i++)
        {
            SerializableVector3 v = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            snapShot.bodyPositions.Add(v);
        }

        int bodyRotationsCount = reader.ReadInt32();
        snapShot.bodyRotations = new List<SerializableQuaternion>();

        for (int i = 0; i < bodyRotationsCount; i++)
        {
            SerializableQuaternion v = new SerializableQuaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            snapShot.bodyRotations.Add(v);
        }

        // The stored wheel count sizes the array directly; a count of 0 gives an empty array, and
        // each slot gets a fresh list before its entries are read.
        snapShot.wheelValues = new List<WheelValue>[reader.ReadInt32()];
        for (int i = 0; i < snapShot.wheelValues.Length; i++)
        {
            int c = reader.ReadInt32();
            snapShot.wheelValues[i] = new List<WheelValue>();

            for (int j = 0; j < c; j++)
            {
                WheelValue wValue = new WheelValue();
                wValue.compression = reader.ReadSingle();
                wValue.angularVelocity = reader.ReadSingle();
                wValue.steering = reader.ReadSingle();
                wValue.dynamicCamber = reader.ReadSingle();
                wValue.slipVelo = reader.ReadSingle();
                wValue.slipVeloSmoke = reader.ReadSingle();
                
                wValue.wheelVelo = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

                wValue.materialIndex = reader.ReadInt32();
                snapShot.wheelValues[i].Add(wValue);
            }
        }

        int carValuesCount = reader.ReadInt32();
        snapShot.carValues = new List<CarValue>();

        for (int i = 0; i < carValuesCount; i++)
        {
            CarValue cValue = new CarValue();
            cValue.rpm = reader.ReadSingle();
            cValue.throttle = reader.ReadSingle();
            cValue.currentTurboPressure = reader.ReadSingle();
            cValue.blowOff = reader.ReadSingle();
            cValue.gear = reader.ReadInt32();
            cValue.brake = reader.ReadSingle();
            
            cValue.velocity = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            cValue.angularVelocity = new SerializableVector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

            snapShot.carValues.Add(cValue);
        }
		
		snapShot.snapShotsCount = reader.ReadInt32();
		snapShot.playbackTime = reader.ReadSingle();
		snapShot.startPlaybackShift = reader.ReadSingle();
		snapShot.replayIndexC = reader.ReadInt32();

        return snapShot;
    }

    public static string Serialize(SnapShot snapShot)
    {
        // The MemoryStream grows as WriteToStream writes, and ToArray copies only the written
        // bytes, so the Base64 text covers exactly the snapshot.
        MemoryStream stream = new MemoryStream();

        WriteToStream(snapShot, stream);

        Debug.Log("snapShot successfully serialized");

        return System.Convert.ToBase64String(stream.ToArray());
    }

    public static SnapShot Deserialize(string serializedData)
    {
        // FromBase64String throws FormatException on invalid Base64, and the decoded bytes must
        // follow the WriteToStream layout.
        MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(serializedData));

        SnapShot sShot = ReadFromStream(stream);

        Debug.Log("snapShot successfully deserialized");

        return sShot;
    }
}
