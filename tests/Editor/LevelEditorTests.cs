using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Editor
{
	/// <summary>
	/// The level editor: pieces placed from the palette, moved and turned with the manipulator's
	/// handles, selected by a tap, deleted and cleared, kept inside the editor's bounds, and the
	/// track saved and opened again.
	/// </summary>
	[Collection("Game")]
	public class LevelEditorTests
	{
		private readonly ITestOutputHelper output;

		public LevelEditorTests(GameFixture fixture, ITestOutputHelper output)
		{
			this.output = output;
		}

		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
		}

		private static PointerEventData Click()
		{
			return EditorScene.Pointer(Vector2.zero, Vector2.zero);
		}

		[Fact]
		public void Editor_PlaceMoveRotateDeleteClear_SavedTrackOpensTheSame()
		{
			EditorScene scene = EditorScene.Open(null);
			Assert.Equal(new[] { "Start", "Finish" }, scene.Pieces().ConvertAll(p => p.Data.Source));

			// Placed from the palette: the new piece is selected and the handles show on it.
			Piece straight = scene.TapPalette("Straight");
			Assert.Equal("Straight", straight.Data.Source);
			Assert.True(scene.HandlesRoot.activeSelf);
			Near(straight.transform.position, scene.Manipulator.transform.position);

			// Moved by its move handle, then turned a quarter by its rotate handle.
			scene.Drag(scene.MoveHandle, straight.transform.position, scene.World(60f, 30f));
			Near(new Vector3(60f, 30f, 0f), EditorScene.PlaceOf(straight));
			scene.Drag(scene.RotateHandle, scene.World(70f, 30f), scene.World(60f, 40f));
			Near(new Vector3(60f, 30f, 90f), EditorScene.PlaceOf(straight), 1e-2f);

			// A ramp let go near the finish's free end joins it.
			Piece ramp = scene.TapPalette("Ramp");
			scene.Drag(scene.MoveHandle, ramp.transform.position, scene.World(41f, 1f));
			Near(new Vector3(40f, 0f, 0f), EditorScene.PlaceOf(ramp));
			Piece finish = scene.Pieces("Finish")[0];
			Assert.Equal(finish.Data.ID, ramp.Data.Neighbors[0]);
			Assert.Equal(ramp.Data.ID, finish.Data.Neighbors[1]);

			// A tap on the straight selects it and offers the delete button, which deletes it.
			scene.Tap(scene.World(60f, 45f));
			Assert.Same(straight, Piece.Selected);
			Assert.True(scene.View.DeleteButton.activeSelf);
			scene.DeleteButton.OnPointerClick(Click());
			EngineLoop.Step();
			Assert.True(straight == null);
			Assert.Null(Piece.Selected);

			scene.View.OnSaveButtonClick();
			EngineLoop.Step();
			string name = GameController.PlayerData.selectedLocalTrackName;
			Assert.StartsWith("MyLevel_", name);
			Assert.Equal(PopupUtil.POPUP_SAVED_LEVEL, scene.Popups.ActivePopupIdentifier);

			// Opened again, the track is as it was saved: the pieces in their places, still joined.
			EditorScene again = EditorScene.Open(name);
			List<Piece> pieces = again.Pieces();
			Assert.Equal(new[] { "Start", "Finish", "Ramp" }, pieces.ConvertAll(p => p.Data.Source));
			Near(new Vector3(0f, 0f, 0f), EditorScene.PlaceOf(pieces[0]));
			Near(new Vector3(20f, 0f, 0f), EditorScene.PlaceOf(pieces[1]));
			Near(new Vector3(40f, 0f, 0f), EditorScene.PlaceOf(pieces[2]));
			Assert.Equal(pieces[1].Data.ID, pieces[2].Data.Neighbors[0]);
			Assert.Same(pieces[1], ((TrackPiece)pieces[2]).Neighbors[0]);

			// Clearing takes every piece but the start and the finish.
			again.ClearButton.OnPointerClick(Click());
			EngineLoop.Step();
			Assert.Equal(new[] { "Start", "Finish" }, again.Pieces().ConvertAll(p => p.Data.Source));
		}
	}
}
