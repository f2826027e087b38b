/*
 * Float-only [Serializable] classes that mirror Vector3 and Quaternion. Implicit conversions in
 * both directions let code assign Unity values to them and back without explicit casts.
 */
using UnityEngine;
using System;

[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    public SerializableVector3(float rX, float rY, float rZ)
    {
        x = rX;
        y = rY;
        z = rZ;
    }

    /// <summary>
    /// Because these are classes, converting a null SerializableVector3 to Vector3 throws
    /// NullReferenceException when rValue.x is read.
    /// </summary>
    public static implicit operator Vector3(SerializableVector3 rValue)
    {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }

    public static implicit operator SerializableVector3(Vector3 rValue)
    {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}


[Serializable]
public class SerializableQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public SerializableQuaternion(float rX, float rY, float rZ, float rW)
    {
        this.x = rX;
        this.y = rY;
        this.z = rZ;
        this.w = rW;
    }

    /// <summary>
    /// Components are copied as they are, with no normalization, so a stored quaternion comes back
    /// exactly as recorded.
    /// </summary>
    public static implicit operator Quaternion(SerializableQuaternion rValue)
    {
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }


    public static implicit operator SerializableQuaternion(Quaternion rValue)
    {
        return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
