using System;
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Support.VectorAssert;

namespace Tests.Editor
{
	/// <summary>
	/// The level editor: pieces placed from the palette, moved and turned with the manipulator's
	/// handles, selected by a tap, deleted and cleared, kept inside the editor's bounds, and the
	/// track saved and opened again.
	/// </summary>
	[Collection("Game")]
	public class LevelEditorTests : IDisposable
	{
		public LevelEditorTests(GameFixture fixture)
		{
		}

		public void Dispose()
		{
			PiecePrefabs.Release();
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
			Assert.StartsWith("local_", name);
			Assert.Equal(PopupUtil.POPUP_SAVED_LEVEL, Scene.ShownPopup());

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
		[Fact]
		public void Palette_OffersOnlyThePiecesMeantForTheEditor()
		{
			EditorScene scene = EditorScene.Open(null);
			List<string> offered = new List<string>();
			foreach (PiecePaletteButton button in scene.Palette.GetComponentsInChildren<PiecePaletteButton>())
			{
				offered.Add(button.Source.name);
			}
			Assert.Equal(new[] { "Ramp", "Straight" }, offered);
		}

		[Fact]
		public void Pieces_StayInsideTheEditorBounds_WhenDraggedOrPlacedOutside()
		{
			EditorScene scene = EditorScene.Open(null);
			Rect bounds = Constants.C_LEVELEDITOR_BOUNDS;
			Assert.Equal(bounds, scene.Bounds.Bounds);
			Assert.Equal(8, scene.Bounds.GetComponent<MeshFilter>().sharedMesh.vertices.Length);

			Piece straight = scene.TapPalette("Straight");
			scene.Drag(scene.MoveHandle, straight.transform.position, new Vector3(5000f, 900f, 0f));
			Near(new Vector3(bounds.xMax, bounds.yMax, 0f), straight.transform.position);
			scene.Drag(scene.MoveHandle, straight.transform.position, new Vector3(-5000f, -900f, 0f));
			Near(new Vector3(bounds.xMin, bounds.yMin, 0f), straight.transform.position);
			Near(straight.transform.localPosition, straight.Data.Position);

			// A piece put down outside (where the camera looks) is brought in before the next frame
			// ends, its saved place with it.
			straight.transform.position = new Vector3(bounds.xMax + 300f, 100f, 0f);
			EngineLoop.Step();
			Near(new Vector3(bounds.xMax, 100f, 0f), straight.transform.position);
			Near(straight.transform.localPosition, straight.Data.Position);
		}

		[Fact]
		public void StartAndFinish_CannotBeDeleted()
		{
			EditorScene scene = EditorScene.Open(null);
			Piece start = scene.Pieces("Start")[0];
			scene.Tap(start.transform.TransformPoint(new Vector3(5f, 0f, 0f)));
			Assert.Same(start, Piece.Selected);
			Assert.False(scene.View.DeleteButton.activeSelf);
			Assert.False(scene.View.DeleteButton.GetComponent<UnityEngine.UI.Button>().interactable);

			scene.DeleteButton.OnPointerClick(Click());
			EngineLoop.Step();
			Assert.True(start != null);
			Assert.Same(start, Piece.Selected);

			// A tap on empty track lets go of the selection.
			scene.Tap(scene.World(300f, 100f));
			Assert.Null(Piece.Selected);
		}

		[Fact]
		public void Saving_NamesANewLevelAfterTheHighestLocalNumber_AndKeepsThatName()
		{
			Track.SaveJson("local_900", "{}");
			try
			{
				EditorScene scene = EditorScene.Open(null);
				Assert.Equal("local_901", scene.View.SaveTrack());
				Assert.Equal("local_901", GameController.PlayerData.selectedLocalTrackName);
				Assert.Equal("local_901", scene.View.SaveTrack());
				Assert.True(IOUtil.FileExists("local_901" + Track.fileExtension, Track.fileSubPath));
			}
			finally
			{
				IOUtil.DeleteFileAt("local_900" + Track.fileExtension, Track.fileSubPath);
				IOUtil.DeleteFileAt("local_901" + Track.fileExtension, Track.fileSubPath);
			}
		}

		[Fact]
		public void AClearedTrack_OpensAgainWithoutLinksToThePiecesThatAreGone()
		{
			EditorScene scene = EditorScene.Open(null);
			Piece ramp = scene.TapPalette("Ramp");
			scene.Drag(scene.MoveHandle, ramp.transform.position, scene.World(41f, 1f));
			Piece finish = scene.Pieces("Finish")[0];
			Assert.Equal(ramp.Data.ID, finish.Data.Neighbors[1]);

			scene.ClearButton.OnPointerClick(Click());
			EngineLoop.Step();
			List<Piece> again = EditorScene.Open(scene.View.SaveTrack()).Pieces();
			Assert.Equal(new[] { "Start", "Finish" }, again.ConvertAll(p => p.Data.Source));
			Assert.Null(((TrackPiece)again[1]).Neighbors[1]);
		}
		/// <summary>
		/// A cell of the editor's piece list for the piece, with its stock from the data sheet.
		/// </summary>
		private static LevelEditorTableViewCell PieceListCell(EditorScene scene, string source, out UnityEngine.UI.Text amount)
		{
			LevelEditorTableViewCell cell = Tests.Support.Scene.Create<LevelEditorTableViewCell>(source + " Cell");
			amount = new GameObject("Amount").AddComponent<UnityEngine.UI.Text>();
			Tests.Support.Scene.Set(cell, "backgroundImageGraphic", cell.gameObject.AddComponent<UnityEngine.UI.Image>());
			Tests.Support.Scene.Set(cell, "nameTextGraphic", new GameObject("Name").AddComponent<UnityEngine.UI.Text>());
			Tests.Support.Scene.Set(cell, "amountTextGraphic", amount);
			cell.ViewController = scene.View;
			cell.gameObject.SetActive(true);
			cell.UpdateCellVisuals(new TrackPieceViewData(PiecePrefabs.Get(source), GameController.DataSheet.TrackPieces.GetById(source).amount));
			EngineLoop.Step();
			return cell;
		}

		[Fact]
		public void PieceList_DraggingOutPlacesAPiece_AndDeletingOrClearingGivesItBack()
		{
			EditorScene scene = EditorScene.Open(null);
			UnityEngine.UI.Text amount;
			LevelEditorTableViewCell cell = PieceListCell(scene, "Straight", out amount);
			Assert.Equal("20", amount.text);

			// Dragged sideways out of the list, the piece is made where the drag began and follows
			// the pointer to where it is let go.
			Vector2 press = new Vector2(100f, 540f);
			PointerEventData pointer = EditorScene.Pointer(press, new Vector2(press.x + 50f, press.y));
			cell.OnBeginDrag(pointer);
			pointer.position = new Vector2(400f, 540f);
			cell.OnDrag(pointer);
			pointer.position = scene.ScreenOf(scene.World(100f, 60f));
			cell.OnDrag(pointer);
			cell.OnEndDrag(pointer);
			EngineLoop.Step();
			Piece placed = Piece.Selected;
			Assert.Equal("Straight", placed.Data.Source);
			Near(new Vector3(100f, 60f, 0f), EditorScene.PlaceOf(placed), 1e-2f);
			Assert.True(scene.View.DeleteButton.activeSelf);
			Assert.Equal("19", amount.text);

			scene.DeleteButton.OnPointerClick(Click());
			EngineLoop.Step();
			Assert.Equal("20", amount.text);

			scene.TapPalette("Straight");
			scene.TapPalette("Straight");
			Assert.Equal("18", amount.text);
			scene.ClearButton.OnPointerClick(Click());
			EngineLoop.Step();
			Assert.Equal("20", amount.text);
		}
	}
}
