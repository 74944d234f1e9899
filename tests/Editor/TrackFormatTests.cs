using System;
using System.Collections.Generic;
using Tests.Support;
using UnityEngine;
using Xunit;
using static Tests.Support.VectorAssert;

namespace Tests.Editor
{
	/// <summary>
	/// The stored forms of a track: version 0 (full position, rotation and scale) and version 1
	/// (flat: x/y and the turn about z), read by their version and written as version 1.
	/// </summary>
	[Collection("Game")]
	public class TrackFormatTests : IDisposable
	{
		public TrackFormatTests(GameFixture fixture)
		{
		}

		public void Dispose()
		{
			PiecePrefabs.Release();
		}

		private static PieceData Block(string id, string source, Vector3 position, Quaternion rotation, Vector3 scale, string previous, string next, int checkPointOrder = -1)
		{
			return new PieceData(source, position, rotation, scale, checkPointOrder) { ID = id, Neighbors = new[] { previous, next } };
		}

		/// <summary>
		/// Start, a straight tilted and scaled (only the old form keeps that) and the finish, joined
		/// in a row, with editor ids.
		/// </summary>
		private static Track EditorTrack()
		{
			Track track = new Track { WorldIndex = 2, Offset = new Vector3(1f, 2f, 3f), Orientation = new Vector3(0f, 90f, 0f) };
			track.Blocks.Add(Block("a-start", "Start", Vector3.zero, Quaternion.identity, Vector3.one, "", "b-straight", 0));
			track.Blocks.Add(Block("b-straight", "Straight", new Vector3(20f, 0f, 4f), Quaternion.Euler(10f, 0f, 30f), new Vector3(2f, 1f, 1f), "a-start", "c-finish"));
			track.Blocks.Add(Block("c-finish", "Finish", new Vector3(37.3f, 10f, 0f), Quaternion.Euler(0f, 0f, 30f), Vector3.one, "b-straight", "", 1));
			return track;
		}

		[Fact]
		public void OldTrackFile_OpensInTheEditor_AndIsSavedInTheNewForm()
		{
			string name = "Old_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Track old = EditorTrack();
			old.WorldIndex = 1;
			old.Blocks[1] = Block("b-straight", "Straight", new Vector3(20f, 0f, 0f), Quaternion.Euler(0f, 0f, 30f), Vector3.one, "a-start", "c-finish");
			Track.SaveJson(name, JsonUtility.ToJson(TrackConverter.TrackToJsonTrack(old)));
			Assert.Equal(0, JsonUtility.FromJson<JsonTrackVersion>(Track.LoadJson(name, TrackFileLocation.LocalFolder)).trackVersion);

			EditorScene scene = EditorScene.Open(name);
			List<Piece> pieces = scene.Pieces();
			Assert.Equal(new[] { "Start", "Straight", "Finish" }, pieces.ConvertAll(p => p.Data.Source));
			Near(new Vector3(20f, 0f, 30f), EditorScene.PlaceOf(pieces[1]), 1e-2f);
			Assert.Same(pieces[0], ((TrackPiece)pieces[1]).Neighbors[0]);
			Assert.Same(pieces[2], ((TrackPiece)pieces[1]).Neighbors[1]);

			scene.View.OnSaveButtonClick();
			Assert.Equal(name, GameController.PlayerData.selectedLocalTrackName);
			JsonTrackNew saved = JsonUtility.FromJson<JsonTrackNew>(Track.LoadJson(name, TrackFileLocation.LocalFolder));
			Assert.Equal(1, saved.trackVersion);
			Assert.Equal(new[] { "Start", "Straight", "Finish" }, Array.ConvertAll(saved.Blocks, b => b.Source));
			Assert.Equal(new[] { 0, 2 }, saved.Blocks[1].N);
			Assert.Equal(new Vector2(20f, 0f), saved.Blocks[1].P);
			Assert.Equal(30f, saved.Blocks[1].R, 3);

			List<Piece> again = EditorScene.Open(name).Pieces();
			Assert.Equal(new[] { "Start", "Straight", "Finish" }, again.ConvertAll(p => p.Data.Source));
			for (int i = 0; i < again.Count; i++)
			{
				Near(EditorScene.PlaceOf(pieces[i]), EditorScene.PlaceOf(again[i]), 1e-2f);
			}
			Assert.Same(again[2], ((TrackPiece)again[1]).Neighbors[1]);
		}
		[Fact]
		public void OldForm_KeepsEverything_WithIdsNumberedAsFirstSeen()
		{
			Track original = EditorTrack();
			JsonTrack json = JsonUtility.FromJson<JsonTrack>(JsonUtility.ToJson(TrackConverter.TrackToJsonTrack(original)));
			// The straight is first seen as the start's neighbour, so it is 1 before the finish is 2.
			Assert.Equal(new[] { 0, 1, 2 }, Array.ConvertAll(json.Blocks, b => b.ID));
			Assert.Equal(new[] { -1, 1 }, json.Blocks[0].N);
			Assert.Equal(new[] { 1, -1 }, json.Blocks[2].N);

			Track back = TrackConverter.JsonTrackToTrack(json);
			Assert.Equal(2, back.WorldIndex);
			Assert.Equal(original.Offset, back.Offset);
			Assert.Equal(original.Orientation, back.Orientation);
			for (int i = 0; i < original.Blocks.Count; i++)
			{
				PieceData expected = original.Blocks[i];
				PieceData actual = back.Blocks[i];
				Assert.Equal(expected.Source, actual.Source);
				Assert.Equal(expected.Position, actual.Position);
				Assert.Equal(expected.Rotation, actual.Rotation);
				Assert.Equal(expected.Scale, actual.Scale);
				Assert.Equal(expected.CheckPointOrder, actual.CheckPointOrder);
			}
			Assert.Equal(new[] { "0", "1", "2" }, back.Blocks.ConvertAll(b => b.ID));
			Assert.Equal(new[] { "", "1" }, back.Blocks[0].Neighbors);
			Assert.Equal(new[] { "1", "" }, back.Blocks[2].Neighbors);

			// A second track is numbered from 0 again.
			Track other = new Track();
			other.Blocks.Add(Block("z", "Start", Vector3.zero, Quaternion.identity, Vector3.one, "", ""));
			Assert.Equal(0, TrackConverter.TrackToJsonTrack(other).Blocks[0].ID);
		}

		[Fact]
		public void NewForm_KeepsThePlaneOnly_DroppingTiltDepthAndScale()
		{
			Track original = EditorTrack();
			JsonTrackNew json = JsonUtility.FromJson<JsonTrackNew>(JsonUtility.ToJson(TrackConverterNew.TrackToJsonTrack(original)));
			Assert.Equal(1, json.trackVersion);
			Assert.Equal(new[] { 0, 1, 2 }, Array.ConvertAll(json.Blocks, b => b.ID));
			Assert.Equal(new Vector2(20f, 0f), json.Blocks[1].P);
			Assert.Equal(30f, json.Blocks[1].R, 3);

			Track back = TrackConverterNew.JsonTrackToTrack(json);
			Assert.Equal(2, back.WorldIndex);
			Assert.Equal(original.Offset, back.Offset);
			PieceData straight = back.Blocks[1];
			Assert.Equal(new Vector3(20f, 0f, 0f), straight.Position);
			Near(new Vector3(0f, 0f, 30f), straight.Rotation.eulerAngles, 1e-2f);
			Assert.Equal(Vector3.one, straight.Scale);
			Assert.Equal(new[] { "0", "2" }, straight.Neighbors);
			Assert.Equal(new[] { 0, -1, 1 }, back.Blocks.ConvertAll(b => b.CheckPointOrder));
		}

		[Fact]
		public void WorldZero_IsStoredAndReadAsTheFirstWorld()
		{
			Track track = new Track { WorldIndex = 0 };
			Assert.Equal(1, TrackConverter.TrackToJsonTrack(track).World);
			Assert.Equal(1, TrackConverterNew.TrackToJsonTrack(track).World);
			Assert.Equal(1, TrackConverter.JsonTrackToTrack(new JsonTrack { World = 0 }).WorldIndex);
			Assert.Equal(1, TrackConverterNew.JsonTrackToTrack(new JsonTrackNew { World = 0 }).WorldIndex);
		}

		[Fact]
		public void UnreadableTrackFile_OpensTheTemplateInItsPlace()
		{
			string unknown = "Unknown_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Track.SaveJson(unknown, "{\"trackVersion\": 7, \"Blocks\": []}");
			Assert.Equal(new[] { "Start", "Finish" }, EditorScene.Open(unknown).Pieces().ConvertAll(p => p.Data.Source));

			string broken = "Broken_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Track.SaveJson(broken, "{\"trackVersion\": 1, \"Blocks\": [");
			Assert.Equal(new[] { "Start", "Finish" }, EditorScene.Open(broken).Pieces().ConvertAll(p => p.Data.Source));
		}

		[Fact]
		public void WorldOfALocalTrack_IsReadFromItsFile_ADownloadedOneFromTheLastDownload()
		{
			string name = "World_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Track track = EditorTrack();
			track.WorldIndex = 3;
			track.SaveAs(name);
			Assert.Equal(3, Track.GetWorldIndexForLocalTrack(name));

			track.WorldIndex = 2;
			track.SaveAs("ucl_downloaded");
			Assert.Equal(2, Track.GetWorldIndexForLocalTrack("UCL_NOTSAVED"));
			Assert.Equal(1, Track.GetWorldIndexForLocalTrack(null));
		}
	}
}
