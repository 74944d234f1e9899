using System;
using System.Collections.Generic;
using Tests.Game;
using Tests.Support;
using UnityEngine;
using Xunit;
using Newtonsoft.Json.Linq;
using CreatorTab = LevelCreatorViewController.LevelCreatorType;
using static Tests.Support.VectorAssert;

namespace Tests.Editor
{
	/// <summary>
	/// The level creator: a level shared from the editor, the lists of new and best rated shared
	/// levels, a level downloaded (from a list or by its code) and raced, and rating.
	/// </summary>
	[Collection("Game")]
	public class LevelCreatorTests : IDisposable
	{
		private readonly GameFixture fixture;

		public LevelCreatorTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		public void Dispose()
		{
			PiecePrefabs.Release();
		}

		/// <summary>
		/// Puts a level on the server as another player's game would share it, and gives its id.
		/// </summary>
		private string UploadLevel(string appVersion)
		{
			Track track = new Track { WorldIndex = 1 };
			track.Blocks.Add(new PieceData("Start", Vector3.zero, Quaternion.identity, Vector3.one));
			track.Blocks.Add(new PieceData("Finish", new Vector3(20f, 0f, 0f), Quaternion.identity, Vector3.one));
			JObject request = new JObject
			{
				{ "LevelData", JsonUtility.ToJson(TrackConverterNew.TrackToJsonTrack(track)) },
				{ "CreatorId", "other-player" },
				{ "AppVersion", appVersion }
			};
			return (string)JObject.Parse(fixture.Server.Post("ucl/upload", request.ToString()))["content"]["UclId"];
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
			Assert.Equal(PopupUtil.POPUP_SHARE_LEVEL_WARNING, Scene.ShownPopup());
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
			Assert.Equal(PopupUtil.POPUP_RATE_LEVEL, Scene.ShownPopup());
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

			using (RaceScene race = RaceScene.StartUserCreatedLevel())
			{
				List<Piece> pieces = Piece.Blocks.FindAll(p => p.trackContainer == race.Track.trackContainers[0]);
				Assert.Equal(new[] { "Start", "Finish", "Ramp" }, pieces.ConvertAll(p => p.Data.Source));
				Near(new Vector3(40f, 0f, 0f), pieces[2].transform.localPosition);
				race.ContinueFromPowerups();
				Assert.True(race.Level.IsTimerRunning);
				Near(race.StartLinePosition, race.Rider.transform.position, 0.1f);
			}
		}
		[Fact]
		public void DownloadByCode_OfAWrongOrUnknownCode_TellsThePlayer_AndKeepsTheSelection()
		{
			GameController.PlayerData.selectedLocalTrackName = "local_1";
			LevelCreatorMenu menu = LevelCreatorMenu.Open(CreatorTab.Download);

			menu.Download.Download_EnterCodeValueSubmitted("ABC");
			EngineLoop.Step();
			Assert.Equal(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY, Scene.ShownPopup());
			menu.Popups.CloseActivePopup(false, PopupActionType.Close);

			menu.Download.Download_EnterCodeValueSubmitted("ZZZZZZZZ");
			Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND, 400));
			Assert.Equal("local_1", GameController.PlayerData.selectedLocalTrackName);
			Assert.Same(menu.Download, menu.Navigation.TopViewController);
		}

		[Fact]
		public void PlayFromAList_KeepsTheLevelUnderItsId_AndHandsItOn()
		{
			string id = UploadLevel(Application.version);
			LevelCreatorMenu menu = LevelCreatorMenu.Open(CreatorTab.New);
			LCTableViewCell cell = LevelCreatorMenu.Cell(menu.NewScroller, 0);
			Assert.Equal(id.Substring(4), LevelCreatorMenu.CodeOf(cell));

			cell.OnPlayButtonClick();
			Assert.True(EngineLoop.RunUntil(() => menu.Navigation.TopViewController == menu.RideSelection, 300));
			Assert.Equal(id, GameController.PlayerData.selectedLocalTrackName);
			Assert.Equal(NavigateToType.LevelCreator_New, GameController.PlayerData.userCreatedSource);
			Assert.Equal("other-player", GameController.PlayerData.selectedLocalTrackCreatorId);
			string saved = Track.LoadJson(id, TrackFileLocation.LocalFolder);
			Assert.Contains("\"Finish\"", saved);
			Assert.Equal(saved, Track.LoadJson("ucl_downloaded", TrackFileLocation.LocalFolder));
		}

		[Fact]
		public void LevelOfANewerGameVersion_AsksForAnUpdate_AndIsNotHandedOn()
		{
			string id = UploadLevel("999.0");
			GameController.PlayerData.selectedLocalTrackName = "local_1";

			LevelCreatorMenu menu = LevelCreatorMenu.Open(CreatorTab.New);
			LevelCreatorMenu.Cell(menu.NewScroller, 0).OnPlayButtonClick();
			Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_UCL_APP_UPDATE, 300));

			menu = LevelCreatorMenu.Open(CreatorTab.Download);
			menu.Download.Download_EnterCodeValueSubmitted(id.Substring(4));
			Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_UCL_APP_UPDATE, 400));
			Assert.Same(menu.Download, menu.Navigation.TopViewController);
			Assert.Equal("local_1", GameController.PlayerData.selectedLocalTrackName);
			Assert.False(IOUtil.FileExists(id + Track.fileExtension, Track.fileSubPath));
		}

		[Fact]
		public void Rating_CountsOnce_ADownVoteSubtracts_AndAnUnknownLevelIsReported()
		{
			string id = UploadLevel(Application.version);
			LevelCreatorMenu menu = LevelCreatorMenu.Open(CreatorTab.New);
			LCTableViewCell cell = LevelCreatorMenu.Cell(menu.NewScroller, 0);
			cell.OnRateButtonClick();
			EngineLoop.Step();
			menu.Popups.CloseActivePopup(false, PopupActionType.No);
			Assert.True(EngineLoop.RunUntil(() => menu.NewList.HasRated(id), 300));
			EngineLoop.Step();
			Assert.Equal("-1", LevelCreatorMenu.RatingOf(cell));

			// Rated already: no second vote is offered, not even in a list opened later.
			menu = LevelCreatorMenu.Open(CreatorTab.New);
			cell = LevelCreatorMenu.Cell(menu.NewScroller, 0);
			Assert.Equal("-1", LevelCreatorMenu.RatingOf(cell));
			Assert.False(LevelCreatorMenu.CanRate(cell));
			cell.OnRateButtonClick();
			EngineLoop.Step();
			Assert.Null(Scene.ShownPopup());

			menu.NewList.RateLevel("UCL_QQQQQQQQ", true);
			Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == PopupUtil.POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND, 300));
			Assert.False(menu.NewList.HasRated("UCL_QQQQQQQQ"));
		}
	}
}
