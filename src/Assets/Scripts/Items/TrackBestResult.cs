/*
 * Holds one track's best score and time, stored as a binary record of two length-prefixed strings,
 * an int and a float.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Track best result.
/// </summary>
[System.Serializable]
public class TrackBestResult
{
    public string name;
    public string id;
    public int bestScore;
    public float bestTime;

    public static void WriteToStream(TrackBestResult trackBestResult, BinaryWriter writer)
    {
        // name and id must not be null, since BinaryWriter.Write(string) throws on null.
        writer.Write(trackBestResult.name);
        writer.Write(trackBestResult.id);
        writer.Write(trackBestResult.bestScore);
        writer.Write(trackBestResult.bestTime);
    }

    public static TrackBestResult ReadFromStream(BinaryReader reader)
    {
        // Fields must be read in the same order WriteToStream writes them, or every record after
        // this one in the stream is misread.
        TrackBestResult trackBestResult = new TrackBestResult()
        {
            name = reader.ReadString(),
            id = reader.ReadString(),
            bestScore = reader.ReadInt32(),
            bestTime = reader.ReadSingle()
        };

        return trackBestResult;
    }
}
