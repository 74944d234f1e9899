using System;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Daily
{
	/// <summary>
	/// What the daily challenge does when things go wrong: no server, no opponent, the day over.
	/// </summary>
	[Collection("Game")]
	public class ErrorPathTests : DailyTest
	{
		public ErrorPathTests(GameFixture fixture) : base(fixture)
		{
		}

		[Fact]
		public void ServerUnreachable_TheScreenShowsTheGenericError_AndMatchmakingFindsNoOpponent()
		{
			using (Challenge.ServerDown(fixture))
			{
					DailyScenes.OpenChallengeScreen();
				Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == "error_generic", 300));

				Assert.True(Challenge.FindMatch());
				Assert.Null(Challenge.Opponent);
				Assert.Empty(Challenge.Exceptions);
			}
		}

		[Fact]
		public void DayOverAtMatchmaking_ShowsTheChallengeEnded_AndTheNewDayLoadsOnceTheServerAnswers()
		{
			using (Challenge.StateRecorder recorder = new Challenge.StateRecorder())
			{
				Challenge.MoveServerClock(fixture, TimeSpan.FromDays(1).TotalSeconds);
				object lastSearch = Challenge.Get<object>("matchmakingWebRequest");
				Challenge.Call("StartMatchmakingSearch", (Action)(() => { }), (Action)(() => { }));
				Assert.True(EngineLoop.RunUntil(() => Challenge.Get<object>("matchmakingWebRequest") != lastSearch, 100));

				// The server refuses the search for the day that is over; the new day's races cannot
				// be loaded while it does not answer.
				using (Challenge.ServerDown(fixture))
				{
					Assert.True(EngineLoop.RunUntil(() => Scene.ShownPopup() == "dailychallenge_ended", 300));
					EngineLoop.StandInRun(50);
					Assert.Equal(DailyChallengeState.LoadingRace, Challenge.State);
					Assert.Null(Challenge.Opponent);
				}

				// Opening the challenge again loads the new day.
				Assert.True(Challenge.Initialize());
				Assert.Equal(DailyChallengeState.NotYetStarted, Challenge.State);
				Assert.Equal(Challenge.Today, Challenge.Get<string>("dayIdentifier"));
				Assert.Equal(new[] { DailyChallengeState.LoadingRace, DailyChallengeState.NotYetStarted }, recorder.States);
			}
			Assert.Empty(Challenge.Exceptions);
		}

		[Fact]
		public void NoOpponent_TheRaceIsAgainstTheLeaguesTargetDistance()
		{
			Assert.True(Challenge.FindMatch());
			Assert.Null(Challenge.Opponent);

			DailyScenes race = DailyScenes.StartRace();
			Assert.Null(race.SpawnedGhost);
			race.Ride(10f);
			Assert.True(race.WaitForView(race.ResultsView, 3100));

			int target = DailyChallengeModel.GetTargetValue(DailyChallengeLeague.Bronze);
			Assert.Equal(target + " m", Scene.Get<Text>(race.ResultsView, "otherTargetScore").text);
			Assert.True(Scene.Get<GameObject>(race.ResultsView, "targetScoreGameObject").activeSelf);
			Assert.False(Scene.Get<GameObject>(race.ResultsView, "otherScoreContainerGameObject").activeSelf);
			Assert.True(race.Level.FurthestDistance > target);
			Assert.True(Scene.Get<GameObject>(race.ResultsView, "winnerGameObject").activeSelf);
			Assert.Empty(Challenge.Exceptions);
		}
	}
}
