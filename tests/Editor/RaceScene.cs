using System.Collections.Generic;
using Tests.Support;
using UnityEngine;

namespace Tests.Editor
{
	/// <summary>
	/// The race scene of a user created level as its file would hold it (the track and level
	/// managers, the rider and the main camera), loaded the way the ride selection's start button
	/// loads it for a downloaded level, and run until the race has started.
	/// </summary>
	public sealed class RaceScene
	{
		public TrackManager TrackManager;
		public LevelManager LevelManager;
		public Player Player;

		public static RaceScene Start()
		{
			PiecePrefabs.Ensure();
			GameController.Instance.InitializeUserCreatedGameMode();
			GameController.Instance.LoadUserCreatedScene(false, true);
			EngineLoop.Step();

			RaceScene race = new RaceScene();
			Camera camera = Scene.Create<Camera>("Main Camera");
			Scene.Set(camera.gameObject, "m_TagString", "MainCamera");
			MainCamera mainCamera = camera.gameObject.AddComponent<MainCamera>();
			race.TrackManager = Scene.Create<TrackManager>("TrackManager");
			Scene.Set(race.TrackManager, "segmentSets", new List<TrackSegmentSet> { PiecePrefabs.SegmentSet });
			race.Player = Scene.Create<Player>("Player");
			GameObject body = new GameObject("Body");
			body.transform.SetParent(race.Player.transform, false);
			race.Player.PhysicalPlayer = body.AddComponent<PhysicalPlayer>();
			race.LevelManager = Scene.Create<LevelManager>("LevelManager");
			Scene.Set(race.LevelManager, "player", race.Player);
			Scene.Set(race.LevelManager, "mainCamera", mainCamera);
			foreach (Component component in new Component[] { camera, race.TrackManager, race.Player, race.LevelManager })
			{
				component.gameObject.SetActive(true);
			}

			if (!EngineLoop.RunUntil(() => race.LevelManager.IsLevelLoaded, 500))
			{
				throw new System.InvalidOperationException("The race's track was not built");
			}
			return race;
		}

		/// <summary>
		/// The raced track's pieces, in the order built.
		/// </summary>
		public List<Piece> Pieces()
		{
			List<Piece> result = new List<Piece>();
			foreach (Piece piece in Piece.Blocks)
			{
				if (piece != null && piece.trackContainer == TrackManager.trackContainers[0])
				{
					result.Add(piece);
				}
			}
			return result;
		}
	}
}
