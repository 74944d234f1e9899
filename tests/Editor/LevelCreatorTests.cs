using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using CreatorTab = LevelCreatorViewController.LevelCreatorType;

namespace Tests.Editor
{
	/// <summary>
	/// The level creator: a level shared from the editor, the lists of new and best rated shared
	/// levels, a level downloaded (from a list or by its code) and raced, and rating.
	/// </summary>
	[Collection("Game")]
	public class LevelCreatorTests
	{
		private readonly ITestOutputHelper output;

		public LevelCreatorTests(GameFixture fixture, ITestOutputHelper output)
		{
			this.output = output;
		}

		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
		}

		/// <summary>
		/// Shares a level of the template with a ramp joined after the finish, and gives its code.
		/// </summary>
		private static string ShareLevel(EditorScene editor)
		{
			Piece ramp = editor.TapPalette("Ramp");
			editor.Drag(editor.MoveHandle, ramp.transform.position, editor.World(41f, 1f));
			editor.View.OnShareButtonClick();
			EngineLoop.Step();
			Assert.Equal(PopupUtil.POPUP_SHARE_LEVEL_WARNING, editor.Popups.ActivePopupIdentifier);
			editor.Popups.CloseActivePopup(false, PopupActionType.Yes);
			Assert.True(EngineLoop.RunUntil(() => editor.View.LastSharedCode != null, 300));
			return editor.View.LastSharedCode;
		}

		[Fact]
		public void SharedLevel_IsListed_Rated_AndDownloadedByItsCodeToBeRaced()
		{
			EditorScene editor = EditorScene.Open(null);
			string code = ShareLevel(editor);
			Assert.Equal(8, code.Length);
			Assert.Equal(code, editor.ShareCode.text);

			// Newest first in the new levels' list, not rated yet.
			LevelCreatorMenu menu = LevelCreatorMenu.Open(CreatorTab.New);
			LCTableViewCell cell = LevelCreatorMenu.Cell(menu.NewScroller, 0);
			Assert.Equal(code, LevelCreatorMenu.CodeOf(cell));
			Assert.Equal("0", LevelCreatorMenu.RatingOf(cell));

			// Rated up from its cell, once.
			cell.OnRateButtonClick();
			EngineLoop.Step();
			Assert.Equal(PopupUtil.POPUP_RATE_LEVEL, menu.Popups.ActivePopupIdentifier);
			menu.Popups.CloseActivePopup(false, PopupActionType.Yes);
			Assert.True(EngineLoop.RunUntil(() => menu.NewList.HasRated("UCL_" + code), 300));
			EngineLoop.Step();
			Assert.Equal("1", LevelCreatorMenu.RatingOf(cell));
			Assert.False(LevelCreatorMenu.CanRate(cell));

			// The best rated list has it on top.
			menu = LevelCreatorMenu.Open(CreatorTab.TopRated);
			Assert.Equal(code, LevelCreatorMenu.CodeOf(LevelCreatorMenu.Cell(menu.TopRatedScroller, 0)));

			// Downloaded by its typed code: the ride selection comes next, and the race is the level.
			menu = LevelCreatorMenu.Open(CreatorTab.Download);
			menu.Download.Download_EnterCodeValueSubmitted(code);
			Assert.True(EngineLoop.RunUntil(() => menu.Navigation.TopViewController == menu.RideSelection, 400));
			Assert.Equal("UCL_" + code, GameController.PlayerData.selectedLocalTrackName);
			Assert.Equal(NavigateToType.LevelCreator_Download, GameController.PlayerData.userCreatedSource);

			RaceScene race = RaceScene.Start();
			List<Piece> pieces = race.Pieces();
			Assert.Equal(new[] { "Start", "Finish", "Ramp" }, pieces.ConvertAll(p => p.Data.Source));
			Near(new Vector3(40f, 0f, 0f), pieces[2].transform.localPosition);
			Assert.True(race.LevelManager.IsTimerRunning);
			Near(pieces[0].GetComponentInChildren<StartLine>().transform.position, race.Player.PhysicalPlayer.transform.position, 0.1f);
		}
	}
}
