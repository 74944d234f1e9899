using System;
using UnityEngine;

/// <summary>
/// Stored form of a track, version 1, for flat tracks: every block keeps only its x/y position and
/// its rotation about z. Piece IDs and neighbour links are numbers (-1 for no neighbour);
/// TrackConverterNew turns it into a Track and back. The bundled tracks use this form.
/// </summary>
[Serializable]
public class JsonTrackNew
{
	public int trackVersion;
	public int World;
	public Vector3 Offset;
	public Vector3 Orientation;
	public B[] Blocks = new B[0];

	/// <summary>
	/// One block: its number, its two neighbours' numbers, the piece it is made from, its position
	/// in the track's plane, its rotation about z in degrees, and its checkpoint order.
	/// </summary>
	[Serializable]
	public class B
	{
		public int ID;
		public int[] N = new int[0];
		public string Source;
		public Vector2 P;
		public float R;
		public int C = -1;
	}
}
