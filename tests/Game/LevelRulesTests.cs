using System.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	/// <summary>
	/// The rules a race rests on: which track and segments a level is built from, what a checkpoint
	/// restart costs, and what an ended run still answers to.
	/// </summary>
	[Collection("Game")]
	public class LevelRulesTests
	{
		public LevelRulesTests(GameFixture fixture)
		{
		}

		private static PlayerData PlayerData
		{
			get { return RaceScene.PlayerData; }
		}

		[Fact]
		public void ALevelWithoutATrackFile_GetsTheTemplate_AndASecondWorldLevel_ItsWorldsSegments()
		{
			// Level 2 has no track file: the template's start and finish stand in for it.
			using (RaceScene race = RaceScene.StartCampaignLevel(2))
			{
				TrackContainer container = Assert.Single(race.Track.trackContainers);
				Assert.Equal("Level_0002", container.name);
				Assert.Equal(new[] { "Start", "Finish" }, container.GetComponentsInChildren<TrackPiece>().Select(p => p.name));
				Assert.Equal(1, (int)PlayerData.SelectedWorldIndex);
				Assert.All(container.GetComponentsInChildren<TrackPiece>(), p => Assert.Equal("World 1", p.SegmentSet.Name));
			}

			// Level 4 is in world 2: its pieces are built of world 2's segments and knots.
			using (RaceScene race = RaceScene.StartCampaignLevel(4))
			{
				Assert.Equal(2, (int)PlayerData.SelectedWorldIndex);
				TrackPiece[] pieces = race.Track.trackContainers[0].GetComponentsInChildren<TrackPiece>();
				Assert.All(pieces, p => Assert.Equal("World 2", p.SegmentSet.Name));
				Assert.All(pieces, p => Assert.Equal(1, p.WorldIndex));
				Assert.Equal("World 2", pieces[0].GetComponent<MeshRenderer>().sharedMaterials.Single().name);

				// Start, checkpoints and finish are numbered along the track, and each checkpoint
				// leads to the next; from the last one the next is the finish.
				CheckPoint[] checkpoints = race.Checkpoints();
				Assert.Equal(new[] { 1, 2 }, checkpoints.Select(c => c.owner.Data.CheckPointOrder));
				Assert.Equal(checkpoints[0].Id, race.Track.GetNextCheckPointIdentifier(null));
				Assert.Equal(checkpoints[1].Id, race.Track.GetNextCheckPointIdentifier(checkpoints[0].Id));
				FinishLine finish = race.Track.trackContainers[0].GetComponentInChildren<FinishLine>();
				Assert.Equal(finish.Id, race.Track.GetNextCheckPointIdentifier(checkpoints[1].Id));
				// A restart there puts the rider just before the finish line.
				Assert.Equal(finish.transform.position + Vector3.left * 3f, race.Track.GetStartingPosition(finish.Id));
			}
		}

		[Fact]
		public void CheckpointRestarts_AreFreeAtFirst_ThenCostADiamond_AndWithoutOneNothingRestarts()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				Assert.True(race.DriveUntil(() => race.Level.currentCheckpointIdentifier != null, 600));
				int freeRestarts = GameController.DataSheet.Settings.GetInt("free_restarts_from_checkpoint_per_race");
				PlayerData.Currencies.AddDiamonds(-(int)PlayerData.Currencies.currencyData.diamondAmount, "Test", "Test", string.Empty, true, false, true);

				for (int restart = 0; restart <= freeRestarts; restart++)
				{
					race.CrashHeadFirst();
					Assert.True(race.WaitForView(race.GameOverView));
					race.GameOverView.OnRetryToCheckpointUsingDiamonds();
					EngineLoop.StandInRun(2);
					if (restart == freeRestarts)
					{
						break;
					}
					race.ContinueFromPowerups();
					Assert.Equal(restart + 1, race.Level.RetriesFromCheckpoint);
				}

				// Out of free restarts and diamonds: the run stays over.
				Assert.Equal(GameState.Finished, race.Level.GameState);
				Assert.Equal(freeRestarts, race.Level.RetriesFromCheckpoint);
				Assert.Equal("1", Scene.Get<UnityEngine.UI.Text>(race.GameOverView, "restartCheckpointDiamondsCostText").text);

				PlayerData.Currencies.AddDiamonds(1, "Test", "Test", string.Empty, true, false, true);
				race.GameOverView.OnRetryToCheckpointUsingDiamonds();
				race.ContinueFromPowerups();
				Assert.Equal(GameState.Playing, race.Level.GameState);
				Assert.Equal(0, (int)PlayerData.Currencies.currencyData.diamondAmount);
				Assert.Equal(freeRestarts + 1, race.Level.RetriesFromCheckpoint);
			}
		}

		[Fact]
		public void TriggersAnswerOnlyTheRacer_AndAnEndedRun_IgnoresAnotherEndAndThePauseButton()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();

				// A loose ball rolling through the coin and the checkpoint takes neither.
				GameObject ball = new GameObject("Ball");
				Scene.Set(ball.AddComponent<Rigidbody>(), "m_UseGravity", false);
				Scene.Set(ball.AddComponent<SphereCollider>(), "m_Radius", 0.5f);
				Pickup coin = race.Track.trackContainers[0].GetComponentInChildren<Pickup>();
				CheckPoint checkpoint = race.Checkpoints()[0];
				ball.transform.position = coin.transform.position;
				EngineLoop.StandInRun(2);
				ball.transform.position = checkpoint.transform.position;
				EngineLoop.StandInRun(2);
				Assert.Equal(0, race.Level.CoinsCollected);
				Assert.Null(race.Level.currentCheckpointIdentifier);
				Object.Destroy(ball);

				// An always-on animated piece plays from its start, without a trigger.
				GameObject spinner = new GameObject("Spinner");
				TriggerableAnimator spin = spinner.AddComponent<TriggerableAnimator>();
				Scene.Set(spin, "animator", spinner.AddComponent<Animator>());
				spin.AlwaysOn = true;
				EngineLoop.StandInRun(1);
				Assert.Equal(1f, spinner.GetComponent<Animator>().speed);
				Object.Destroy(spinner);

				int gold = PlayerData.Currencies.currencyData.goldAmount;
				race.CrashHeadFirst();
				race.Level.GameOver(GameOverReason.BelowLevel);
				race.Level.FinishLevel();
				race.Hud.OnPauseButtonClick();
				Assert.False(GameController.IsPaused);
				// The game over screen is the crash's, and the finish paid nothing.
				Assert.True(race.WaitForView(race.GameOverView));
				Assert.Equal(GameOverReason.HitHead, Scene.Get<GameOverReason>(race.GameOverView, "gameoverReason"));
				Assert.Equal(gold, (int)PlayerData.Currencies.currencyData.goldAmount);
			}
		}
	}
}
