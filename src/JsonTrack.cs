using System;
using UnityEngine;

/// <summary>
/// Stored form of a track, version 0: every block keeps its full position, rotation and scale.
/// Piece IDs and neighbour links are numbers (-1 for no neighbour); TrackConverter turns it into a
/// Track and back.
/// </summary>
[Serializable]
public class JsonTrack
{
	public int trackVersion;
	public int World;
	public Vector3 Offset;
	public Vector3 Orientation;
	public B[] Blocks = new B[0];

	/// <summary>
	/// One block: its number, its two neighbours' numbers, the piece it is made from, its position,
	/// rotation and scale, and its checkpoint order.
	/// </summary>
	[Serializable]
	public class B
	{
		public int ID;
		public int[] N = new int[0];
		public string Source;
		public Vector3 P;
		public Quaternion R = Quaternion.identity;
		public Vector3 S = Vector3.one;
		public int C = -1;
	}
}
