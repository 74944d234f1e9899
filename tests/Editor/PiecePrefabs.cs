using System.Collections.Generic;
using Tests.Support;
using Topology;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Editor
{
	/// <summary>
	/// The piece prefabs of "Track Data/Pieces" as their files would hold them, handed to the
	/// engine's Resources where the game loads them: Start and Finish (persistent, not in the
	/// palette, with their start and finish lines), Straight and Ramp (20 long, the second rising 5).
	/// A prefab is outside the scenes, so each is an active child of an inactive holder that
	/// survives scene loads. Also the segment set a scene's TrackManager holds, and the palette's
	/// button prefab. The pieces are handed to Resources only while an editor test runs.
	/// </summary>
	public static class PiecePrefabs
	{
		public const string PiecesFolder = "IPSpecific/Track Data/Pieces";

		public const float PieceLength = 20f;

		private static GameObject holder;

		private static TrackSegmentSet segmentSet;

		private static PiecePaletteButton paletteButton;

		private static readonly Dictionary<string, Piece> pieces = new Dictionary<string, Piece>();

		public static TrackSegmentSet SegmentSet
		{
			get { Ensure(); return segmentSet; }
		}

		public static PiecePaletteButton PaletteButton
		{
			get { Ensure(); return paletteButton; }
		}

		public static Piece Get(string source)
		{
			Ensure();
			return pieces[source];
		}

		public static void Ensure()
		{
			if (holder != null)
			{
				foreach (KeyValuePair<string, Piece> entry in pieces)
				{
					Resources.StandInAddAsset(PiecesFolder + "/" + entry.Key, entry.Value);
				}
				return;
			}

			holder = new GameObject("Prefabs");
			holder.SetActive(false);
			Object.DontDestroyOnLoad(holder);

			segmentSet = ScriptableObject.CreateInstance<TrackSegmentSet>();
			segmentSet.Name = "World 1";
			segmentSet.Materials = new Material[0];
			segmentSet.Segments = new TrackSegment[TrackSegmentKnot.typeCount * TrackSegmentKnot.typeCount];
			for (int i = 0; i < segmentSet.Segments.Length; i++)
			{
				segmentSet.Segments[i] = new TrackSegment { SubMeshes = new Mesh[0], Fixtures = new Fixture[0] };
			}

			AddPiece("Start", 0f, true, typeof(StartLine));
			AddPiece("Finish", 0f, true, typeof(FinishLine));
			AddPiece("Straight", 0f, false, null);
			AddPiece("Ramp", 5f, false, null);

			GameObject button = new GameObject("Palette Button");
			button.transform.SetParent(holder.transform, false);
			paletteButton = button.AddComponent<PiecePaletteButton>();
			GameObject label = new GameObject("Text");
			label.transform.SetParent(button.transform, false);
			label.AddComponent<Text>();
		}

		/// <summary>
		/// Takes the pieces back from Resources, so other tests' levels load without them.
		/// </summary>
		public static void Release()
		{
			foreach (string name in pieces.Keys)
			{
				Resources.StandInRemoveAsset(PiecesFolder + "/" + name);
			}
		}

		/// <summary>
		/// A track piece along a spline from its origin to (20, rise), with a box collider around it
		/// for the editor's taps and, for a start or finish, its line as a child that names the
		/// piece its owner.
		/// </summary>
		private static void AddPiece(string name, float rise, bool persistent, System.Type line)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(holder.transform, false);
			TrackPiece piece = go.AddComponent<TrackPiece>();
			piece.Persistent = persistent;
			piece.AvailableInEditor = !persistent;
			piece.Curve = Spline(new Vector3(PieceLength, rise, 0f));
			piece.WorldSettings.Add(new TrackPiece.WorldSpecificSettings { Knots = new List<TrackSegmentKnot> { TrackSegmentKnot.Default } });
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(PieceLength / 2f, rise / 2f, 0f);
			Scene.Set(box, "m_Size", new Vector3(PieceLength, Mathf.Max(rise, 1f), 2f));

			if (line != null)
			{
				GameObject lineObject = new GameObject(line.Name);
				lineObject.transform.SetParent(go.transform, false);
				lineObject.transform.localPosition = new Vector3(PieceLength / 2f, 0f, 0f);
				CheckPoint checkPoint = (CheckPoint)lineObject.StandInAddComponent(line);
				checkPoint.owner = piece;
			}

			pieces[name] = piece;
			Resources.StandInAddAsset(PiecesFolder + "/" + name, piece);
		}

		private static CubicBSpline3D Spline(Vector3 end)
		{
			CubicBSpline3D spline = ScriptableObject.CreateInstance<CubicBSpline3D>();
			spline.Positions.Clear();
			spline.UpVectors.Clear();
			// The first and last knots are the mirrored ends; the curve runs from knot 1 to knot 3.
			foreach (Vector3 knot in new[] { Vector3.zero, Vector3.zero, end / 2f, end, Vector3.zero })
			{
				spline.Positions.Add(knot);
				spline.UpVectors.Add(Vector3.up);
			}
			spline.OnValidate();
			spline.PrepareED();
			return spline;
		}
	}
}
