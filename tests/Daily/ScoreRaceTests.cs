using System.Linq;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Daily
{
	/// <summary>
	/// The daily score race of the builds whose challenge it is: how a failed run is told apart
	/// (time up, fallen before or after a checkpoint), what the game over screen offers for each
	/// and which choice it reports; and its score submitted.
	/// </summary>
	[Collection("Game")]
	public class ScoreRaceTests : DailyTest
	{
		public ScoreRaceTests(GameFixture fixture) : base(fixture)
		{
		}

		public enum Failure
		{
			BeforeCheckpoint,
			AfterCheckpoint,
			TimeUp
		}

		[Theory]
		[InlineData(Failure.BeforeCheckpoint)]
		[InlineData(Failure.AfterCheckpoint)]
		[InlineData(Failure.TimeUp)]
		public void GameOver_OffersTheChoicesForHowTheRunFailed_AndReportsTheOneTaken(Failure failure)
		{
			DailyScenes race = DailyScenes.StartRace(true);
			race.RideAlong(4f);
			switch (failure)
			{
				case Failure.TimeUp:
					// A plank broken on the way scores; then on, clear of the track, until the time is up.
					Assert.True(EngineLoop.RunUntil(() => race.Level.CurrentTrialScore > 0, 1500));
					race.Ride(4f);
					break;
				case Failure.BeforeCheckpoint:
					Assert.True(EngineLoop.RunUntil(() => race.Rider.transform.position.x > 22f, 300));
					race.Fall();
					break;
				case Failure.AfterCheckpoint:
					Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(race.Level.currentCheckpointIdentifier), 1000));
					race.Fall();
					break;
			}
			Assert.True(race.WaitForView(race.GameOverView, 3100));

			// The checkpoint restart is offered (free, as the race has free restarts left) only
			// after a checkpoint and while there is time left; next and a free retry always.
			bool checkpointRestart = failure == Failure.AfterCheckpoint;
			Assert.Equal(checkpointRestart, Scene.Get<GameObject>(race.GameOverView, "checkpointRestartParentObj").activeSelf);
			Assert.True(Scene.Get<Button>(race.GameOverView, "nextButton").gameObject.activeSelf);
			Assert.True(Scene.Get<Button>(race.GameOverView, "retryButtonLeftSide").gameObject.activeSelf);
			Assert.False(Scene.Get<Button>(race.GameOverView, "menuButton").gameObject.activeSelf);

			switch (failure)
			{
				case Failure.BeforeCheckpoint:
					race.GameOverView.OnRetryButtonClick();
					Assert.True(race.WaitForView(race.Hud, 100));
					Assert.Contains("Log: [UREvents] dc_fail_no_checkpoint_click {click=Retry}", Challenge.Log);
					Assert.Equal(1, race.Level.RetriesFromStart);
					Assert.True(race.Level.IsTimerRunning);
					Assert.InRange(race.Level.GameTime, 0f, 0.5f);
					Assert.InRange(race.Rider.transform.position.x, 4.5f, 5.5f);
					break;
				case Failure.AfterCheckpoint:
					float checkpointX = race.Track.GetStartingPosition(race.Level.currentCheckpointIdentifier).x;
					Assert.Equal(TSLocalization.GetTranslation("common_ok_btn"), Scene.Get<Text>(race.GameOverView, "restartCheckpointDiamondsCostText").text);
					race.GameOverView.OnRetryToCheckpointUsingDiamonds();
					Assert.True(race.WaitForView(race.Hud, 100));
					Assert.Contains("Log: [UREvents] dc_fail_after_checkpoint_click {click=Checkpoint}", Challenge.Log);
					Assert.Equal(1, race.Level.RetriesFromCheckpoint);
					Assert.True(race.Level.IsTimerRunning);
					Assert.InRange(race.Rider.transform.position.x, checkpointX - 0.5f, checkpointX + 0.5f);
					break;
				case Failure.TimeUp:
					// Next ends the run: the score (planks broken on the way) is submitted and ranked.
					int score = race.Level.CurrentTrialScore;
					Assert.True(score > 0);
					race.GameOverView.OnNextButtonClick();
					Assert.Contains("Log: [UREvents] dc_fail_timeout_click {click=End}", Challenge.Log);
					Assert.Contains("Log: [UREvents] dc_submit_score {state=Timeout}", Challenge.Log);
					string own = Challenge.PlayerData.DaltavikUserId;
					Assert.True(EngineLoop.RunUntil(() => Challenge.Ranks().ownScore != null, 100));
					Assert.Equal(score, Challenge.Ranks().ownScore.Score);
					break;
			}
			Assert.Empty(Challenge.Exceptions);
		}
	}
}
