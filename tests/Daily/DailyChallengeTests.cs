using System;
using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Daily
{
	/// <summary>
	/// The daily challenge: the day's race from the server, matchmaking against another player's
	/// ghost, the race against it, the score submitted.
	/// </summary>
	[Collection("Game")]
	public class DailyChallengeTests : DailyTest
	{
		public DailyChallengeTests(GameFixture fixture) : base(fixture)
		{
		}

		[Fact]
		public void DaysChallenge_MatchesAnotherPlayersGhost_RacesAgainstIt_AndSubmitsTheScore()
		{
			// The day and the time left in it are the server's.
			Assert.Equal(DailyChallengeState.NotYetStarted, Challenge.State);
			Assert.Equal(Challenge.Today, Challenge.Get<string>("dayIdentifier"));
			int secondsLeft = 24 * 3600 - (int)DateTime.UtcNow.TimeOfDay.TotalSeconds - 1;
			Assert.InRange(Challenge.Get<int>("RemainingSeconds"), secondsLeft - 10, secondsLeft + 2);

			// Another player raced today, 150 m further than the player's own score (where
			// matchmaking looks), recorded from the start line.
			float rivalScore = Challenge.Get<DailyChallengePlayer>("CurrentOwnPlayer").Score + 150f;
			float rivalSpeed = rivalScore / 60f;
			string rival = "rival-" + Guid.NewGuid().ToString("N");
			byte[] recording = Challenge.Recording(new Vector3(5f, 50.3f, 0f), rivalSpeed, 60f);
			Assert.True(Challenge.StoreRace(rival, rivalScore, recording).content.data);

			Assert.True(Challenge.FindMatch());
			Assert.Equal(rival, Challenge.Opponent.PlayerId);
			Assert.Equal(rivalScore, Challenge.Opponent.Score);
			Assert.Equal(recording, Challenge.Get<byte[]>("GhostData"));

			// The race is the day's Bronze race: its tracks in its order, with the rival's ghost.
			DailyScenes race = DailyScenes.StartRace();
			DailyChallengeRaceData bronzeRace = Challenge.Send<DailyChallengeDownloadRaceResponse>("dailychallenge/download", HttpRequestMethod.GET)
				.content.RaceData.First(r => r.League == "dailychallenge_league_bronze");
			Assert.Equal(bronzeRace.RandomizedEndlesTrack, Singleton<GameController>.Instance.EndlessTrackData);
			Assert.Equal(bronzeRace.RandomizedEndlesTrack, race.Track.trackContainers.Select(c => c.name));
			Assert.Equal(bronzeRace.RandomizedIndexOrder, TrackManager.EndlessIndexOrder);
			GhostPlayer ghost = race.SpawnedGhost;
			Assert.NotNull(ghost);
			race.Ride(10f);
			EngineLoop.StandInRun(500);
			Assert.InRange(ghost.transform.position.x, 5f + rivalSpeed * race.Level.GameTime - 0.5f, 5f + rivalSpeed * race.Level.GameTime + 0.5f);

			// The time is up: the results put the run against the opponent's.
			Assert.True(race.WaitForView(race.ResultsView, 3000));
			Assert.Equal(60f, race.Level.GameTime);
			float distance = race.Level.FurthestDistance;
			Assert.InRange(distance, 600f, 610f);
			Assert.Equal(Mathf.RoundToInt(rivalScore) + " m", Scene.Get<UnityEngine.UI.Text>(race.ResultsView, "otherScoreText").text);
			Assert.Equal(Mathf.RoundToInt(distance) + " m", Scene.Get<UnityEngine.UI.Text>(race.ResultsView, "scoreText").text);
			Assert.True(Scene.Get<GameObject>(race.ResultsView, "winnerGameObject").activeSelf);

			// The winner takes the league's jackpot once the coins have flown to the player.
			float gold = Challenge.PlayerData.Currencies.currencyData.goldAmount;
			int jackpot = DailyChallengeModel.GetRewardWinner(DailyChallengeLeague.Bronze).goldAmount;
			Assert.True(EngineLoop.RunUntil(() => Challenge.PlayerData.Currencies.currencyData.goldAmount > gold, 300));
			Assert.Equal(gold + jackpot, Challenge.PlayerData.Currencies.currencyData.goldAmount);

			// Next submits the distance with the run's ghost and goes back to the menu.
			race.ResultsView.OnNextButtonClick();
			string own = Challenge.PlayerData.DaltavikUserId;
			Assert.True(EngineLoop.RunUntil(() => Challenge.Ranks().scores.Any(s => s.UserId == own), 100));
			DailyChallengeScoreRanksResponse ranks = Challenge.Ranks();
			Assert.Equal(distance, ranks.ownScore.Score);
			Assert.True(ranks.ownScore.HasGhostData);
			Assert.Empty(Challenge.Exceptions);
		}

		/// <summary>
		/// Races the day's race without an opponent at the given speed until its time is up, and
		/// submits it from the results with Next, which goes back to the menu.
		/// </summary>
		private static float RaceAndSubmit(float speed)
		{
			Assert.True(Challenge.FindMatch());
			DailyScenes race = DailyScenes.StartRace();
			race.Ride(speed);
			Assert.True(race.WaitForView(race.ResultsView, 3100));
			float distance = race.Level.FurthestDistance;
			race.ResultsView.OnNextButtonClick();
			DailyScenes.Menu();
			return distance;
		}

		[Fact]
		public void ANewDaysFirstRace_IsRanked_ThoughShorterThanAnEarlierDaysBest()
		{
			float yesterday = RaceAndSubmit(10f);
			Assert.True(EngineLoop.RunUntil(() => Challenge.Ranks().ownScore != null, 100));
			Assert.Equal(yesterday, Challenge.Ranks().ownScore.Score);

			Challenge.NextDay(fixture);
			float today = RaceAndSubmit(5f);
			Assert.True(today < yesterday);
			Assert.True(EngineLoop.RunUntil(() => Challenge.Ranks().ownScore != null, 100));
			Assert.Equal(today, Challenge.Ranks().ownScore.Score);
			Assert.Empty(Challenge.Exceptions);
		}

		[Fact]
		public void LosingToTheGhost_TheJackpotGoesToTheOpponent_AndThePlayerGetsTheLosersExperience()
		{
			float rivalScore = Challenge.Get<DailyChallengePlayer>("CurrentOwnPlayer").Score + 150f;
			Challenge.StoreRace("rival-" + Guid.NewGuid().ToString("N"), rivalScore, Challenge.Recording(new Vector3(5f, 50.3f, 0f), rivalScore / 60f, 60f));
			Assert.True(Challenge.FindMatch());
			DailyScenes race = DailyScenes.StartRace();
			race.Ride(1f);
			Assert.True(race.WaitForView(race.ResultsView, 3100));
			Assert.True(Scene.Get<GameObject>(race.ResultsView, "otherWinnerGameObject").activeSelf);
			Assert.False(Scene.Get<GameObject>(race.ResultsView, "winnerGameObject").activeSelf);
			int jackpot = DailyChallengeModel.GetRewardWinner(DailyChallengeLeague.Bronze).goldAmount;
			Assert.Equal(jackpot.ToString(), Scene.Get<UnityEngine.UI.Text>(race.ResultsView, "otherGoldFlyText").text);

			float gold = Challenge.PlayerData.Currencies.currencyData.goldAmount;
			int experience = Challenge.PlayerData.Experience.data.experience;
			Assert.True(EngineLoop.RunUntil(() => Challenge.PlayerData.Experience.data.experience > experience, 300));
			Assert.Equal(experience + DailyChallengeModel.GetExperienceLoser(DailyChallengeLeague.Bronze), (int)Challenge.PlayerData.Experience.data.experience);
			Assert.Equal(gold, Challenge.PlayerData.Currencies.currencyData.goldAmount);
			Assert.Empty(Challenge.Exceptions);
		}
	}
}
