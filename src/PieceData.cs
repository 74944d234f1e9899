/*
 * Holds a track piece's placement and links as plain serializable fields. The Source string names
 * the piece type and decides the start, checkpoint and finish checks.
 */
using System;
using UnityEngine;

// Serializable representation of a peice sufficient to re-create from a PiecePalette.
[Serializable]
public struct PieceData
{
	public string ID;
	public string[] Neighbors;
    public string Source;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;
	public int CheckPointOrder;

	public PieceData(string source, Vector3 position, Quaternion rotation, Vector3 scale, int checkPointOrder = -1)
	{
		// Each construction gets a fresh GUID string, so two pieces built from identical arguments
		// still have distinct IDs.
		ID = Guid.NewGuid().ToString();
		// Two neighbor slots, each starting null.
		Neighbors = new string[2];
		Source = source;
		Position = position;
		Rotation = rotation;
		Scale = scale;
		CheckPointOrder = checkPointOrder;
	}

	public bool IsStart
	{
		get { return Source == "Start" || Source == "Circle" ; }
	}
	public bool IsCheckpoint
	{
		get { return Source == "CheckPoint" || Source == "CheckPoint_10m" ; }
	}
	public bool IsFinish
	{
		get { return Source == "Finish" ; }
	}
}
