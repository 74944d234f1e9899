using System.Collections.Generic;
using System.Linq;
using Topology;
using Tests.Support;
using UnityEngine;

namespace Tests.Game
{
	/// <summary>
	/// The prefabs of a race as the engine would load them (their files are not written): track
	/// pieces, track segment sets, characters, rides and the ghost. Each lives under an inactive
	/// holder, as an asset that is not in the scene, and is instantiated by the game.
	/// </summary>
	internal static class RacePrefabs
	{
		public const float PieceLength = 20f;

		public static GameObject Holder()
		{
			GameObject holder = new GameObject("Prefabs");
			holder.SetActive(false);
			return holder;
		}

		#region Track

		/// <summary>
		/// A slab one segment long along x (0 to length), from y -1 up to the driving surface at 0.
		/// </summary>
		private static Mesh SegmentMesh(float length)
		{
			Mesh mesh = new Mesh();
			mesh.name = "Segment";
			List<Vector3> vertices = new List<Vector3>();
			for (int i = 0; i < 8; i++)
			{
				vertices.Add(new Vector3((i & 1) == 0 ? 0f : length, (i & 2) == 0 ? -1f : 0f, (i & 4) == 0 ? -2f : 2f));
			}
			mesh.vertices = vertices.ToArray();
			mesh.normals = vertices.Select(v => v.y < 0f ? new Vector3(0f, -1f, 0f) : Vector3.up).ToArray();
			mesh.uv = vertices.Select(v => new Vector2(v.x / length, v.z)).ToArray();
			mesh.uv2 = vertices.Select(v => new Vector2(v.x / length, 0f)).ToArray();
			mesh.colors = vertices.Select(v => new Color(1f, 0f, 0f, 1f)).ToArray();
			mesh.triangles = new[] { 2, 6, 3, 3, 6, 7, 0, 1, 4, 1, 5, 4, 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
			return mesh;
		}

		/// <summary>
		/// The segments a world's track pieces are built of: one slab for every pair of knots.
		/// </summary>
		public static TrackSegmentSet SegmentSet(string name)
		{
			TrackSegmentSet set = ScriptableObject.CreateInstance<TrackSegmentSet>();
			set.Name = name;
			set.Materials = new[] { Material.StandInCreate(Shader.StandInFind("Track"), name) };
			Mesh mesh = SegmentMesh(set.SegmentLength);
			set.Segments = new TrackSegment[TrackSegmentKnot.typeCount * TrackSegmentKnot.typeCount];
			for (int i = 0; i < set.Segments.Length; i++)
			{
				set.Segments[i] = new TrackSegment { ColliderMesh = mesh, SubMeshes = new[] { mesh }, Fixtures = new Fixture[0] };
			}
			return set;
		}

		/// <summary>
		/// A track piece (BarePiece) whose straight holds a coin on its surface. With obstacles a
		/// checkpoint also holds a plank after its trigger.
		/// </summary>
		public static TrackPiece Piece(GameObject holder, string source, bool withObstacles = false)
		{
			TrackPiece piece = BarePiece(holder, source);
			GameObject go = piece.gameObject;
			if (source == "CheckPoint" && withObstacles)
			{
				Destructible plank = TallTrigger(go, "Plank", PieceLength * 0.75f).gameObject.AddComponent<Destructible>();
				Scene.Set(plank, "Identifier", "Plank");
				Scene.Set(plank, "TriggerUIIfNotEnoughStrength", true);
			}
			else if (source == "Straight")
			{
				SphereCollider coin = Scene.Child<SphereCollider>(go, "Coin");
				coin.transform.localPosition = new Vector3(PieceLength / 2f, 0.3f, 0f);
				coin.isTrigger = true;
				Scene.Set(coin, "m_Radius", 0.5f);
				coin.gameObject.AddComponent<MeshRenderer>();
				coin.gameObject.AddComponent<Pickup>();
			}
			return piece;
		}

		/// <summary>
		/// A track piece one piece length long along x (a ramp rising 5), on the track layer, with a
		/// knot per world. The start holds its start line just above the surface; a checkpoint and
		/// the finish hold a tall trigger halfway.
		/// </summary>
		public static TrackPiece BarePiece(GameObject holder, string source)
		{
			GameObject go = new GameObject(source);
			go.transform.SetParent(holder.transform, false);
			go.layer = LayerMask.NameToLayer("Track");
			TrackPiece piece = go.AddComponent<TrackPiece>();
			piece.Persistent = source == "Start" || source == "Finish";

			Vector3 end = new Vector3(PieceLength, source == "Ramp" ? 5f : 0f, 0f);
			CubicBSpline3D curve = ScriptableObject.CreateInstance<CubicBSpline3D>();
			curve.Positions.Clear();
			curve.UpVectors.Clear();
			for (int i = 0; i < 5; i++)
			{
				curve.Positions.Add(Mathf.Clamp(i - 1, 0, 2) * end / 2f);
				curve.UpVectors.Add(Vector3.up);
			}
			curve.OnValidate();
			piece.Curve = curve;
			piece.Nodes = new[] { Vector3.zero, end };
			for (int world = 0; world < 2; world++)
			{
				TrackPiece.WorldSpecificSettings settings = new TrackPiece.WorldSpecificSettings();
				settings.Knots.Add(new TrackSegmentKnot(KnotType.Open, new Color(0.5f, 0.5f, 0.5f, 1f), 1f));
				piece.WorldSettings.Add(settings);
			}

			if (source == "Start")
			{
				StartLine line = Scene.Child<StartLine>(go, "StartLine");
				line.transform.localPosition = new Vector3(5f, 0.3f, 0f);
				line.owner = piece;
			}
			else if (source == "CheckPoint" || source == "Finish")
			{
				BoxCollider box = TallTrigger(go, source == "Finish" ? "FinishLine" : "CheckPoint", PieceLength / 2f);
				CheckPoint trigger = source == "Finish" ? box.gameObject.AddComponent<FinishLine>() : box.gameObject.AddComponent<CheckPoint>();
				trigger.owner = piece;
			}
			return piece;
		}

		/// <summary>
		/// A trigger across the track at x, reaching from 10 below the piece to 20 above it.
		/// </summary>
		public static BoxCollider TallTrigger(GameObject piece, string name, float x)
		{
			BoxCollider box = Scene.Child<BoxCollider>(piece, name);
			box.transform.localPosition = new Vector3(x, 0f, 0f);
			box.isTrigger = true;
			box.center = new Vector3(0f, 5f, 0f);
			Scene.Set(box, "m_Size", new Vector3(1f, 30f, 10f));
			return box;
		}

		#endregion

		#region Riders

		/// <summary>
		/// A character skin: the model (with its animator, skin, follow camera, shield bubble and
		/// head collider 1.2 above its feet) and the skin's data.
		/// </summary>
		public static CharacterScriptable Character(GameObject holder, string id)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(holder.transform, false);
			go.layer = LayerMask.NameToLayer("Character");
			go.AddComponent<Animator>();
			Character character = go.AddComponent<Character>();
			character.Skin = go.AddComponent<MeshRenderer>();
			character.FollowingCamera = Scene.Child<Camera>(go, "FollowingCamera");
			character.ShieldObject = Scene.Child<Transform>(go, "ShieldBubble").gameObject;
			character.ShieldObject.SetActive(false);
			SphereCollider head = go.AddComponent<SphereCollider>();
			head.center = new Vector3(0f, 1.2f, 0f);
			Scene.Set(head, "m_Radius", 0.3f);
			Scene.Set(character, "headCollider", head);

			CharacterScriptable data = ScriptableObject.CreateInstance<CharacterScriptable>();
			data.name = id;
			data.Name = id;
			data.Prefab = go;
			data.Materials = new[] { Material.StandInCreate(Shader.StandInFind("Skin"), id) };
			return data;
		}

		/// <summary>
		/// A ride: its model and its follow camera.
		/// </summary>
		public static GameObject Ride(GameObject holder, string id)
		{
			GameObject go = new GameObject(id);
			go.transform.SetParent(holder.transform, false);
			go.layer = LayerMask.NameToLayer("Ride");
			Ride ride = go.AddComponent<Ride>();
			ride.FollowingCamera = Scene.Child<Camera>(go, "FollowingCamera");
			MeshFilter body = Scene.Child<MeshFilter>(go, "Body");
			body.sharedMesh = SegmentMesh(2f);
			body.gameObject.AddComponent<MeshRenderer>();
			return go;
		}

		/// <summary>
		/// The rival ghost: containers for its character and ride, a trigger that breaks it when
		/// the racer touches it, and the curves it breaks apart along.
		/// </summary>
		public static GhostPlayer Ghost(GameObject holder)
		{
			GameObject go = new GameObject("Ghost");
			go.transform.SetParent(holder.transform, false);
			GhostPlayer ghost = go.AddComponent<GhostPlayer>();
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			Scene.Set(ghost, "Rigidbody", body);
			Scene.Set(ghost, "characterContainer", Scene.Child<Transform>(go, "Character"));
			Scene.Set(ghost, "rideContainer", Scene.Child<Transform>(go, "Ride"));
			Scene.Set(ghost, "ghostShader", Shader.StandInFind("Ghost"));
			Scene.Set(ghost, "destructibleCollider", go.AddComponent<BoxCollider>());
			Scene.Set(ghost, "ghostBreakCurve", AnimationCurve.StandInLinear(0f, 0f, 1f, 4f));
			GhostPlayer.DeathCurves death = new GhostPlayer.DeathCurves();
			death.posX = AnimationCurve.StandInLinear(0f, 0f, 1f, 2f);
			death.posY = AnimationCurve.StandInLinear(0f, 0f, 1f, 3f);
			death.posZ = AnimationCurve.StandInConstant(0f, 1f, 0f);
			Scene.Set(ghost, "ghostDeathCurves", new List<GhostPlayer.DeathCurves> { death });

			SphereCollider triggerCollider = Scene.Child<SphereCollider>(go, "Trigger");
			triggerCollider.isTrigger = true;
			Scene.Set(triggerCollider, "m_Radius", 1f);
			GhostPlayerTrigger trigger = triggerCollider.gameObject.AddComponent<GhostPlayerTrigger>();
			Scene.Set(trigger, "ghostCollider", triggerCollider);
			Scene.Set(trigger, "ghostPlayer", ghost);
			Scene.Set(ghost, "ghostPlayerTrigger", trigger);
			return ghost;
		}

		#endregion
	}
}
