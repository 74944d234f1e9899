using System.Collections.Generic;
using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using static Tests.Support.VectorAssert;

namespace Tests.Game
{
	/// <summary>
	/// A campaign level raced from the menu: its track, its start, checkpoints and restarts, the
	/// finish with its rewards, the ways a run ends, and the pause menu.
	/// </summary>
	[Collection("Game")]
	public class PlayLevelTests
	{
		public PlayLevelTests(GameFixture fixture)
		{
		}

		private static PlayerData PlayerData
		{
			get { return RaceScene.PlayerData; }
		}

		private static List<TrackLoadData> LoadedTracks(RaceScene race)
		{
			return Scene.Get<List<TrackLoadData>>(race.Track, "tracks");
		}

		[Fact]
		public void CampaignLevel_IsBuiltFromItsTrackFile_WithThePlaceholderForAnUnknownPiece_TheRiderAtTheStart_AndTimeRuns()
		{
			int startsBefore = PlayerData.NumberOfTimesStartedNormalRace;
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				Assert.Equal(GameMode.Normal, RaceScene.Controller.GameMode);
				Assert.Equal(startsBefore + 1, PlayerData.NumberOfTimesStartedNormalRace);

				// The pieces of Level_0001 stand where the file puts them, the track lifted to stand
				// on y = 0, each built along its curve and joined to its neighbours.
				TrackContainer container = Assert.Single(race.Track.trackContainers);
				Assert.Equal("Level_0001", container.name);
				TrackPiece[] pieces = container.GetComponentsInChildren<TrackPiece>();
				Assert.Equal(new[] { "Start", "Straight", "CheckPoint", "Straight", "Finish" }, pieces.Select(p => p.name));
				Assert.Equal(new[] { 0f, 20f, 60f, 80f, 100f }, pieces.Select(p => p.transform.position.x));
				Assert.Equal(5f, pieces[2].transform.position.y - pieces[0].transform.position.y);
				Assert.Equal(0f, container.Bounds.min.y, 3);
				Mesh surface = pieces[1].GetComponent<MeshCollider>().sharedMesh;
				Assert.InRange(surface.bounds.size.x, RaceScene.PieceLength, RaceScene.PieceLength + 2.5f);
				Assert.Same(pieces[0], pieces[1].Neighbors[0]);
				Assert.Same(pieces[2], pieces[3].Neighbors[0]);
				Assert.Equal(5, race.Track.GetTotalBlocksUsed());
				Assert.Equal(2, race.Track.GetBuildingBlockUsedAmount("Straight"));

				// The ramp has no prefab: the track keeps the game's placeholder for it, and no ramp.
				List<Piece> blocks = LoadedTracks(race)[0].buildingBlocks;
				Assert.Equal(6, blocks.Count);
				Piece placeholder = Assert.Single(blocks, b => !(b is TrackPiece));
				Assert.Equal("UnknownPiece", placeholder.name);
				Assert.Null(placeholder.transform.parent);
				Assert.Equal(0, race.Track.GetBuildingBlockUsedAmount("Ramp"));
				Assert.Null(pieces[1].Neighbors[1]);

				// The rider, dressed in the selected character and ride, waits still on the start
				// line behind the powerup screen.
				Near(race.StartLinePosition, race.Rider.transform.position);
				Assert.True(race.Rider.Rigidbody.isKinematic);
				Assert.Equal((string)PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, race.Player.CharInstance.CharData.Name);
				Assert.Equal((string)PlayerData.RideSkinSelections.mainSelectedSkin.identifier, race.Player.RideInstance.rideIdentifier);
				Assert.Same(race.PowerupView, race.Navigation.TopViewController);
				Assert.Equal(0f, race.Level.GameTime);
				Assert.False(race.Level.IsTimerRunning);

				race.ContinueFromPowerups();
				Assert.True(race.Level.IsTimerRunning);
				Assert.False(race.Rider.Rigidbody.isKinematic);
				float time = race.Level.GameTime;
				EngineLoop.StandInRun(50);
				Assert.Equal(time + 1f, race.Level.GameTime, 3);
				Assert.Equal(TimeToStringUtil.SecondsToStringMMSSZZ(Mathf.Floor(race.Level.GameTime * 100f) / 100f), Scene.Get<Text>(race.Hud, "timeText").text);
			}
		}

		[Fact]
		public void Checkpoint_ReachedThenCrash_RestartsThere_SkipsAheadPastAnObstacle_AndRetryGoesBackToTheStart()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(4, withObstacles: true))
			{
				race.ContinueFromPowerups();
				CheckPoint[] checkpoints = race.Checkpoints();
				Assert.Equal(2, checkpoints.Length);

				// Through the first checkpoint, then head first onto the track.
				Assert.True(race.DriveUntil(() => race.Level.currentCheckpointIdentifier != null, 500));
				Assert.Equal(checkpoints[0].Id, race.Level.currentCheckpointIdentifier);
				float checkpointTime = race.Level.GameTime;
				race.CrashHeadFirst();
				Assert.True(race.WaitForView(race.GameOverView));

				// The game over screen restarts from the checkpoint (free while free restarts last),
				// at the checkpoint's time.
				race.GameOverView.OnRetryToCheckpointUsingDiamonds();
				race.ContinueFromPowerups();
				Assert.Same(race.Hud, race.Navigation.TopViewController);
				Near(checkpoints[0].transform.position, race.Rider.transform.position, 0.3f);
				Assert.InRange(race.Level.GameTime, checkpointTime, checkpointTime + 0.5f);
				Assert.Equal(1, race.Level.RetriesFromCheckpoint);

				// The plank after it is too strong for the ride: the run is stuck, and after a crash
				// the game over screen skips to the next checkpoint.
				Assert.True(race.DriveUntil(() => race.Level.needToSkipCheckpoint, 300));
				race.DriveUntil(() => false, 50);
				Assert.InRange(race.Rider.transform.position.x, checkpoints[0].transform.position.x, checkpoints[1].transform.position.x - 5f);
				race.CrashHeadFirst();
				Assert.True(race.WaitForView(race.GameOverView));
				Assert.True(Scene.Get<Text>(race.GameOverView, "restartFromNextCheckpoint").gameObject.activeSelf);
				Assert.Equal(checkpoints[1].Id, race.Level.nextCheckpointIdentifier);
				race.GameOverView.OnRetryToCheckpointUsingDiamonds();
				race.ContinueFromPowerups();
				Assert.Equal(checkpoints[1].Id, race.Level.currentCheckpointIdentifier);
				Near(checkpoints[1].transform.position, race.Rider.transform.position, 0.3f);
				Assert.False(race.Level.needToSkipCheckpoint);

				// Retry starts the level over.
				race.CrashHeadFirst();
				Assert.True(race.WaitForView(race.GameOverView));
				race.GameOverView.OnRetryButtonClick();
				race.ContinueFromPowerups();
				Assert.Null(race.Level.currentCheckpointIdentifier);
				Near(race.StartLinePosition, race.Rider.transform.position, 0.3f);
				Assert.InRange(race.Level.GameTime, 0f, 0.5f);
				Assert.Equal(1, race.Level.RetriesFromStart);
			}
		}

		[Fact]
		public void FinishingALevel_PaysStarsCoinsAndExperience_LevelsUp_AndSavesTheBestTime()
		{
			PlayerSetup.FinishTutorial();
			RaceScene.ClearLevelScore(1);
			PlayerData.Experience.data.experience = 0;
			int gold = PlayerData.Currencies.currencyData.goldAmount;
			int diamonds = PlayerData.Currencies.currencyData.diamondAmount;

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				Assert.True(race.DriveUntil(() => race.Navigation.TopViewController == race.ResultsView, 1000));

				// Under 30 s: three stars, paid 50 + 75 + 100 gold and 20 + 30 + 50 experience, plus
				// the coin picked up on the way.
				Assert.Equal(1, race.Level.CoinsCollected);

				// 100 experience reaches level 2, whose reward (100 gold, 2 diamonds) comes on top.
				Assert.Equal(2, PlayerData.Experience.PlayerLevel);
				Assert.Equal(gold + 226 + 100, (int)PlayerData.Currencies.currencyData.goldAmount);
				Assert.Equal(diamonds + 2, (int)PlayerData.Currencies.currencyData.diamondAmount);

				PlayerData saved = PlayerSetup.SavedPlayerData();
				Assert.Equal(race.Level.GameTime, saved.LevelScores.GetLevelFastestTimeById(1));
				Assert.Equal(100, (int)saved.Experience.data.experience);
			}
		}

		[Fact]
		public void AFinishedLevel_PaysExperienceOnlyForNewStars_AndASlowRunOnlyItsCoins()
		{
			PlayerSetup.FinishTutorial();
			RaceScene.ClearLevelScore(1);
			PlayerData.LevelScores.SetLevelScore(1, 0, 40f, false);
			PlayerData.Experience.data.experience = 0;

			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				Assert.True(race.DriveUntil(() => race.Level.GameState == GameState.Finished, 1000));
				// Two stars came with the old 40 s; only the third pays experience now.
				Assert.Equal(50, (int)PlayerData.Experience.data.experience);
				Assert.Equal(race.Level.GameTime, PlayerData.LevelScores.GetLevelFastestTimeById(1));
			}

			// Over 60 s earns no star: only the coins are paid, and the best time stays.
			float best = PlayerData.LevelScores.GetLevelFastestTimeById(1);
			int gold = PlayerData.Currencies.currencyData.goldAmount;
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				EngineLoop.StandInRun(2600);
				Assert.True(race.DriveUntil(() => race.Level.GameState == GameState.Finished, 1000));
				Assert.True(race.Level.GameTime > 60f);
				Assert.Equal(gold + race.Level.CoinsCollected, (int)PlayerData.Currencies.currencyData.goldAmount);
				Assert.Equal(50, (int)PlayerData.Experience.data.experience);
				Assert.Equal(best, PlayerData.LevelScores.GetLevelFastestTimeById(1));
			}

			// Other modes count stars by the level's thresholds too, a value at or above each.
			Assert.Equal(3, GameController.DataSheet.Rewards.GetStarsRewarded(GameMode.Bonus, 60f));
		}

		[Theory]
		[InlineData(GameOverReason.HitHead)]
		[InlineData(GameOverReason.BelowLevel)]
		[InlineData(GameOverReason.TimeUp)]
		public void GameOver_EndsTheRunForEachReason_AndShowsWhatComesNext(GameOverReason reason)
		{
			URQuest races = Tests.Quests.QuestMenu.StartDayWith("Q_Races");
			using (RaceScene race = reason == GameOverReason.TimeUp ? RaceScene.StartDailyChallenge("Level_0001") : RaceScene.StartCampaignLevel(1))
			{
				if (reason != GameOverReason.TimeUp)
				{
					race.ContinueFromPowerups();
				}
				Assert.True(race.Level.IsTimerRunning);

				switch (reason)
				{
					case GameOverReason.HitHead:
						race.CrashHeadFirst();
						// The rider falls off as a ragdoll: the character's animator stops.
						Assert.False(race.Player.CharInstance.GetComponent<Animator>().enabled);
						break;
					case GameOverReason.BelowLevel:
						// Where the ramp is missing there is no track: the rider falls below the level.
						Assert.True(race.DriveUntil(() => race.Rider.transform.position.x > 2f * RaceScene.PieceLength + 2f, 500));
						Scene.Set(race.Rider.Rigidbody, "m_UseGravity", true);
						Assert.True(EngineLoop.RunUntil(() => race.Level.GameState == GameState.Finished, 300));
						Assert.True(race.Rider.transform.position.y < race.Track.trackContainers[0].Bounds.min.y);
						break;
					case GameOverReason.TimeUp:
						// The daily distance race lasts its league's 60 seconds.
						Assert.Equal(GameMode.DailyChallenge, RaceScene.Controller.GameMode);
						Assert.True(EngineLoop.RunUntil(() => race.Level.GameState == GameState.Finished, 3100));
						Assert.Equal(60f, race.Level.GameTime);
						break;
				}

				Assert.Equal(GameState.Finished, race.Level.GameState);
				Assert.False(race.Level.IsTimerRunning);
				float time = race.Level.GameTime;
				EngineLoop.StandInRun(100);
				Assert.Equal(time, race.Level.GameTime);

				// A campaign run shows the game over screen, for its reason; a daily race whose time
				// is up goes to its results instead.
				Assert.Equal(reason != GameOverReason.TimeUp, race.Navigation.TopViewController == race.GameOverView);
				Assert.Equal(reason != GameOverReason.TimeUp ? reason : GameOverReason.None, Scene.Get<GameOverReason>(race.GameOverView, "gameoverReason"));
				// The daily race's end counts as a finished race; a crash or a fall does not.
				Assert.Equal(reason == GameOverReason.TimeUp ? 1f / 3f : 0f, races.Progress, 4);
			}
		}

		[Fact]
		public void BoostButton_PushesTheRiderOnAsTheCharactersBoostUpgradeSays_APressDuringTheBoostIsSpent()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				BoostUpgradeRecord boost = PlayerData.CharacterUnlocks.GetBoostRecord(PlayerData.CharacterSkinSelections.GetSelectedIdentifier());
				// The body's boost lasts 1 s and 0.1 s a boost point, and pushes with 6 and 0.6 a chain point.
				float duration = 1f + 0.1f * boost.boost;
				float acceleration = 6f + 0.6f * boost.boostChain;
				Assert.Equal(0f, race.Rider.SpeedRelativeToTrack);

				race.Hud.OnPowerupPressed();
				EngineLoop.StandInRun(10);
				Assert.True(race.Rider.SpeedRelativeToTrack > 0f);
				race.Hud.OnPowerupPressed();
				EngineLoop.StandInRun(Mathf.CeilToInt(duration / Time.deltaTime));
				// The boost is over (within a physics step), and the second press did not start another.
				float boosted = race.Rider.SpeedRelativeToTrack;
				Assert.InRange(boosted, acceleration * (duration - Time.deltaTime), acceleration * (duration + Time.deltaTime));
				EngineLoop.StandInRun(20);
				Assert.Equal(boosted, race.Rider.SpeedRelativeToTrack, 3);
				Assert.False(Singleton<InputController>.Instance.menuPowerupUsed);
			}
		}

		[Fact]
		public void PauseStopsTheRace_ResumeGoesOn_AndQuitGoesToTheMainMenu()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				race.Hud.OnForwardPressed(true);
				EngineLoop.StandInRun(20);

				race.Hud.OnPauseButtonClick();
				Assert.True(GameController.IsPaused);
				Assert.Equal(0f, Time.timeScale);
				Assert.True(race.WaitForView(race.PauseView));
				Assert.Equal(GameState.Paused, race.Level.GameState);
				float time = race.Level.GameTime;
				Vector3 position = race.Rider.transform.position;
				EngineLoop.StandInRun(30);
				Assert.Equal(time, race.Level.GameTime);
				Assert.Equal(position, race.Rider.transform.position);
				// Held buttons are let go while paused.
				Assert.False(Singleton<InputController>.Instance.menuMoveForward);

				race.Hud.OnResumeButtonClick();
				Assert.False(GameController.IsPaused);
				Assert.Equal(1f, Time.timeScale);
				Assert.True(race.WaitForView(race.Hud));
				EngineLoop.StandInRun(10);
				Assert.Equal(GameState.Playing, race.Level.GameState);
				Assert.True(race.Level.GameTime > time);

				// Quit: the menu it goes to opens the map, with the next level selected.
				race.Hud.OnPauseButtonClick();
				race.Hud.OnQuitButtonClick();
				Assert.False(GameController.IsPaused);
				EngineLoop.StandInRun(3);
				Assert.Equal(Constants.C_SCENE_MAINMENU, SceneManager.GetActiveScene().name);
				Assert.Equal(NavigateToType.Worldmap, PlayerData.navigateToToken);
				Assert.Equal(NavigateToType.Worldmap_From_Game, PlayerData.navigateToTokenTwo);
				Assert.False(SingleSceneSingleton<LevelManager>.Exists);
			}
		}
	}
}
