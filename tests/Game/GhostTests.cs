using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Tests.Support;
using UnityEngine;
using Xunit;
using static Tests.Support.VectorAssert;

namespace Tests.Game
{
	/// <summary>
	/// Ghost runs: recorded while racing, saved as a binary recording, and played back as the
	/// level's rival.
	/// </summary>
	[Collection("Game")]
	public class GhostTests
	{
		private readonly GameFixture fixture;

		public GhostTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// Races level 1 to the finish and saves the recording with the recorder's own save. Returns
		/// the saved file and where the rider was at each game time.
		/// </summary>
		private string RecordLevelOne(out Dictionary<float, Vector3> path)
		{
			Dictionary<float, Vector3> positions = new Dictionary<float, Vector3>();
			path = positions;
			string folder = Path.Combine(fixture.DataDir, "Recordings");
			string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				Assert.True(race.WaitForView(race.PowerupView));
				positions[race.Level.GameTime] = race.Rider.transform.position;
				race.PowerupView.OnContinueButtonClick();
				Assert.True(race.DriveUntil(() =>
				{
					// The game time stops at the finish while frames go on: the first frame's place counts.
					positions.TryAdd(race.Level.GameTime, race.Rider.transform.position);
					return race.Level.GameState == GameState.Finished;
				}, 1000));
				race.Rider.GetComponent<GhostRecorder>().SaveRecordingFile();
			}
			return Assert.Single(Directory.GetFiles(folder).Except(before));
		}

		/// <summary>
		/// Where the recording has the racer at the given time: between the samples around it.
		/// </summary>
		private static Vector3 RecordedPosition(RecordingContainerBinary recording, float time)
		{
			RecordObjectBinary[] samples = recording.recordingArray;
			for (int i = 0; i + 1 < samples.Length; i++)
			{
				if (samples[i + 1].timestamp > time)
				{
					float t = Mathf.Clamp01((time - samples[i].timestamp) / (samples[i + 1].timestamp - samples[i].timestamp));
					return Vector3.Lerp(Position(samples[i]), Position(samples[i + 1]), t);
				}
			}
			return Position(samples[samples.Length - 1]);
		}

		private static Vector3 Position(RecordObjectBinary sample)
		{
			return new Vector3(sample.pX, sample.pY, sample.pZ);
		}

		[Fact]
		public void ARecordedRun_IsSavedAsABinaryRecording_AndTheGhostPlaysItBackAlongTheSamePath()
		{
			Dictionary<float, Vector3> path;
			string file = RecordLevelOne(out path);
			Assert.Matches(@"Level_1_00-\d\d-\d\d\.bytes$", file);

			// The file holds a sample every 0.2 s of the run where the rider was, the checkpoint
			// passed and the racer's character and ride.
			RecordingContainerBinary recording = RecordingContainerBinary.ToObject(File.ReadAllBytes(file));
			Assert.True(recording.recordingArray.Length > 40);
			foreach (RecordObjectBinary sample in recording.recordingArray)
			{
				Near(path[sample.timestamp], Position(sample));
			}
			CheckpointObject checkpoint = Assert.Single(recording.checkpointArray);
			Assert.Equal("0-3", checkpoint.checkpointID);
			Assert.Equal(RaceScene.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, recording.characterId);
			Assert.Equal(RaceScene.PlayerData.RideSkinSelections.mainSelectedSkin.identifier, recording.rideId);

			// Bundled as the level's recording, it is the rival of the next race of the level.
			string bundled = RaceScene.BundledRecordingFile("Level_0001");
			Directory.CreateDirectory(Path.GetDirectoryName(bundled));
			File.Copy(file, bundled, true);
			try
			{
				using (RaceScene race = RaceScene.StartCampaignLevel(1, withGhost: true))
				{
					GhostPlayer ghost = UnityEngine.Object.FindObjectOfType<GhostPlayer>();
					Assert.NotNull(ghost);
					Assert.True(EngineLoop.RunUntil(() => ghost.IsFullyInitialized, 50));
					Assert.Equal(recording.recordingArray.Last().timestamp, ghost.TotalDuration);
					float ghostCheckpointTime;
					Assert.True(ghost.TryGetTimestampForCheckpoint("0-3", out ghostCheckpointTime));
					Assert.Equal(checkpoint.timestamp, ghostCheckpointTime);
					// A level's ghost wears the level's rival character and ride, not the recorded ones.
					Assert.Equal(GameController.DataSheet.Levels.GetGhostRideIdForLevel(1) + "(Clone)", ghost.RideInstance.name);

					// The racer waits at the start while the ghost runs the recorded path to its end.
					race.ContinueFromPowerups();
					GhostPlayerTrigger trigger = ghost.GetComponentInChildren<GhostPlayerTrigger>();
					// The game's clock and the sample times are sums of frame steps, so the ghost may
					// stand one frame's travel from the test's own interpolation of the path.
					bool reachedEnd = EngineLoop.RunUntil(() =>
					{
						Near(RecordedPosition(recording, Scene.Get<float>(ghost, "currentRecordingTime")), ghost.transform.position, 0.5f);
						return trigger.GetColliderState();
					}, 1500);
					Assert.True(reachedEnd);
					Near(Position(recording.recordingArray.Last()), ghost.transform.position);
					Assert.True(race.Level.GameTime > recording.recordingArray.Last().timestamp);
				}
			}
			finally
			{
				File.Delete(bundled);
				Singleton<ResourceLoader>.Instance.Unload("Track Data/Recordings/Level_0001");
			}
		}

		[Fact]
		public void Restarts_TrimTheRecordingToTheCheckpoint_OrClearIt()
		{
			using (RaceScene race = RaceScene.StartCampaignLevel(1))
			{
				race.ContinueFromPowerups();
				GhostRecorder recorder = race.Rider.GetComponent<GhostRecorder>();
				Assert.True(race.DriveUntil(() => race.Level.currentCheckpointIdentifier != null, 600));
				float checkpointTime = race.Level.GameTime;
				race.DriveUntil(() => false, 40);
				race.CrashHeadFirst();
				Assert.Contains(recorder.GetRecordingData(), r => r.timestamp > checkpointTime);

				race.Level.ResetGame(false, false, false);
				Assert.NotEmpty(recorder.GetRecordingData());
				Assert.DoesNotContain(recorder.GetRecordingData(), r => r.timestamp > checkpointTime);
				EngineLoop.StandInRun(30);
				Assert.Contains(recorder.GetRecordingData(), r => r.timestamp > checkpointTime);

				race.Level.ResetGame(true, false, false);
				EngineLoop.StandInRun(1);
				Assert.All(recorder.GetRecordingData(), r => Assert.True(r.timestamp < 0.1f));
			}
		}

		[Fact]
		public void Recording_KeepsTheOldListForm_FillsAMissingCheckpointList_AndRefusesForeignTypes()
		{
			RecordingContainerBinary old = new RecordingContainerBinary();
			old.recording.Add(new RecordObjectBinary(new Vector3(1f, 2f, 3f), Quaternion.identity, 0.2f, 7));
			old.recording.Add(new RecordObjectBinary(new Vector3(4f, 5f, 6f), Quaternion.identity, 0.4f, 9));
			RecordingContainerBinary loaded = RecordingContainerBinary.ToObject(RecordingContainerBinary.ToByteArray(old));
			Assert.Equal(2, loaded.recordingArray.Length);
			Assert.Equal(new Vector3(4f, 5f, 6f), Position(loaded.recordingArray[1]));
			Assert.Equal(9u, loaded.recordingArray[1].score);
			Assert.Empty(loaded.checkpointArray);
			Assert.Null(RecordingContainerBinary.ToByteArray(null));

			// A stream that names a type from outside the game is not read.
			MemoryStream foreign = new MemoryStream();
#pragma warning disable SYSLIB0011
			new BinaryFormatter().Serialize(foreign, new Hashtable { { "a", 1 } });
#pragma warning restore SYSLIB0011
			Assert.Throws<SerializationException>(() => RecordingContainerBinary.ToObject(foreign.ToArray()));
		}
	}
}
