using System.IO;
using Tests.Support;
using UnityEngine;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Tests.Game
{
	/// <summary>
	/// The tools that take pictures of the game's art for its menus: backgrounds, characters,
	/// rides and track pieces, each saved as a PNG file in the game's data folder.
	/// </summary>
	[Collection("Game")]
	public class RenderToolTests
	{
		private readonly GameFixture fixture;

		public RenderToolTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private void AssertWritten(params string[] names)
		{
			foreach (string name in names)
			{
				Assert.True(File.Exists(Path.Combine(fixture.DataDir, name + ".png")), name);
			}
		}

		[Fact]
		public void RenderTools_WriteAPngOfTheScreenForEachBackgroundCharacterRideAndPiece()
		{
			SceneManager.LoadScene("RenderTools");
			EngineLoop.Step();
			GameObject prefabs = RacePrefabs.Holder();
			CharacterScriptable boy = RacePrefabs.Character(prefabs, "CH_Boy");
			CharacterScriptable girl = RacePrefabs.Character(prefabs, "CH_Girl");
			GameObject bike = RacePrefabs.Ride(prefabs, "RI_Bike");
			TrackPiece start = RacePrefabs.Piece(prefabs, "Start");
			TrackPiece straight = RacePrefabs.Piece(prefabs, "Straight");

			RenderBackground background = Scene.Create<RenderBackground>("RenderBackground");
			RenderCharacters characters = Scene.Create<RenderCharacters>("RenderCharacters");
			Scene.Set(characters, "Characters", new[] { boy, girl });
			Scene.Set(characters, "Poses", new[] { "Bike", "Quad" });
			RenderRides rides = Scene.Create<RenderRides>("RenderRides");
			Transform pivot = Scene.Child<Transform>(rides.gameObject, "Pivot");
			Camera camera = Scene.Child<Camera>(pivot.gameObject, "Camera");
			Scene.Set(rides, "Rides", new[] { bike });
			Scene.Set(rides, "Pivot", pivot);
			Scene.Set(rides, "Camera", camera);
			RenderPieces pieces = Scene.Create<RenderPieces>("RenderPieces");
			Scene.Set(pieces, "Pieces", new Piece[] { start, straight });
			foreach (MonoBehaviour tool in new MonoBehaviour[] { background, characters, rides, pieces })
			{
				tool.gameObject.SetActive(true);
			}

			// Backgrounds, characters and rides are taken at once, one after another.
			EngineLoop.StandInRun(60);
			AssertWritten("Background", "CH_Boy", "CH_Girl", "RI_Bike");
			// The ride is framed: the camera backs off by the ride's size.
			Assert.True(camera.transform.localPosition.z < 0f);

			// The pieces are shown one at a time; Return takes the shown one and shows the next.
			Assert.Single(Object.StandInFindObjectsOfType<TrackPiece>(), p => p.name == "Start(Clone)");
			try
			{
				for (int i = 0; i < 2; i++)
				{
					Input.StandInSetKey(KeyCode.Return, true);
					EngineLoop.Step();
					Input.StandInSetKey(KeyCode.Return, false);
					EngineLoop.StandInRun(40);
				}
			}
			finally
			{
				Input.StandInResetAll();
			}
			AssertWritten("Start(Clone)", "Straight(Clone)");
			Assert.DoesNotContain(Object.StandInFindObjectsOfType<TrackPiece>(), p => p.name == "Start(Clone)");

			SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
		}
	}
}
