using System;
using Tests.Support;
using UnityEngine;
using Xunit;
using static Tests.Support.VectorAssert;

namespace Tests.Editor
{
	/// <summary>
	/// Racing the edited track from within the editor (a test race), and going back to editing.
	/// </summary>
	[Collection("Game")]
	public class LevelEditorTestingTests : IDisposable
	{
		public LevelEditorTestingTests(GameFixture fixture)
		{
		}

		public void Dispose()
		{
			PiecePrefabs.Release();
		}

		private static Vector3 StartLine(EditorScene scene)
		{
			return scene.Pieces("Start")[0].GetComponentInChildren<StartLine>().transform.position;
		}

		[Fact]
		public void TestPlay_RacesFromTheStartLine_AndStopGoesBackToEditing()
		{
			EditorScene scene = EditorScene.Open(null);
			Piece straight = scene.TapPalette("Straight");
			scene.Drag(scene.MoveHandle, straight.transform.position, scene.World(60f, 30f));
			Assert.False(scene.Player.gameObject.activeSelf);

			scene.View.OnTestButtonClick();
			Assert.True(scene.View.IsTesting);
			Assert.True(scene.Player.gameObject.activeSelf);
			Near(StartLine(scene), scene.Player.PhysicalPlayer.transform.position);
			EngineLoop.StandInRun(10);
			// The race runs; the editing controls and the handles are put away meanwhile.
			Assert.True(scene.LevelManager.IsTimerRunning);
			Assert.InRange(scene.LevelManager.GameTime, 0.15f, 0.25f);
			Assert.False(scene.EditingControls.activeSelf);
			Assert.True(scene.TestingControls.activeSelf);
			Assert.False(scene.HandlesRoot.activeSelf);
			Assert.Null(Piece.Selected);

			scene.View.OnStopTestButtonClick();
			EngineLoop.Step();
			Assert.False(scene.View.IsTesting);
			Assert.False(scene.LevelManager.IsTimerRunning);
			Assert.False(scene.Player.gameObject.activeSelf);
			Assert.True(scene.EditingControls.activeSelf);
			Assert.False(scene.TestingControls.activeSelf);
			// Editing goes on with the track as it was.
			Assert.True(straight != null);
			scene.Tap(straight.transform.TransformPoint(new Vector3(10f, 0f, 0f)));
			Assert.Same(straight, Piece.Selected);
		}

		[Fact]
		public void TestPlay_CrashOrFinish_EndsTheTestByItself_WithoutRewards()
		{
			EditorScene scene = EditorScene.Open(null);
			PlayerData playerData = GameController.PlayerData;

			scene.View.OnTestButtonClick();
			EngineLoop.StandInRun(5);
			scene.LevelManager.GameOver(GameOverReason.BelowLevel);
			Assert.True(scene.View.IsTesting);
			EngineLoop.StandInRun(100);
			Assert.False(scene.View.IsTesting);
			Assert.True(scene.EditingControls.activeSelf);

			int gold = (int)playerData.Currencies.currencyData.goldAmount;
			scene.View.OnTestButtonClick();
			EngineLoop.StandInRun(5);
			scene.LevelManager.FinishLevel();
			EngineLoop.StandInRun(100);
			Assert.False(scene.View.IsTesting);
			Assert.Equal(gold, (int)playerData.Currencies.currencyData.goldAmount);
		}

		[Fact]
		public void BackDuringATest_OnlyEndsTheTest()
		{
			EditorScene scene = EditorScene.Open(null);
			scene.View.OnTestButtonClick();
			Assert.True(scene.View.IsTesting);
			scene.View.OnBackButtonClick();
			EngineLoop.Step();
			Assert.False(scene.View.IsTesting);
			Assert.Equal("LevelEditor", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}
}
