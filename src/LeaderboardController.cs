using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the level leaderboards from the game server. One request runs at a time: a new call stops
/// the one before it, whose callback is then never invoked.
/// </summary>
public class LeaderboardController : Singleton<LeaderboardController>
{
	private Coroutine retrieveScoresRoutine;

	private WebRequest<LeaderboardScoresResponse> retrieveScoresWebRequest;

	/// <summary>
	/// The server's leaderboard for a level, e.g. "Level_3".
	/// </summary>
	public static string GetLevelLeaderboardIdentifier(int levelIndex)
	{
		return string.Format("Level_{0}", levelIndex);
	}

	/// <summary>
	/// Asks for the rows startRange (inclusive) to endRange (exclusive) of the level's leaderboard,
	/// best first. With multiserverEnabled the scores of every game server count, else only those
	/// of the server answering. The callback gets null when the leaderboard could not be read.
	/// </summary>
	public void RetrieveScores(int levelIndex, int startRange, int endRange, bool multiserverEnabled, Action<List<ScoreRankResponse>> callback)
	{
		StopRetrieveScores();
		retrieveScoresRoutine = StartCoroutine(RetrieveScoresRoutine(levelIndex, startRange, endRange, multiserverEnabled, callback));
	}

	private void StopRetrieveScores()
	{
		if (retrieveScoresWebRequest != null && !retrieveScoresWebRequest.IsDone())
		{
			retrieveScoresWebRequest.Abort();
		}
		retrieveScoresWebRequest = null;
		if (retrieveScoresRoutine != null)
		{
			StopCoroutine(retrieveScoresRoutine);
			retrieveScoresRoutine = null;
		}
	}

	private IEnumerator RetrieveScoresRoutine(int levelIndex, int startRange, int endRange, bool multiserverEnabled, Action<List<ScoreRankResponse>> callback)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.LogWarning("Unable to retrieve leaderboard scores, user is not connected!");
			retrieveScoresRoutine = null;
			if (callback != null)
			{
				callback(null);
			}
			yield break;
		}

		var request = new LeaderboardRetrieveScoresRequest();
		request.leaderboardIdentifier = GetLevelLeaderboardIdentifier(levelIndex);
		request.startRange = startRange;
		request.endRange = endRange;
		request.multiServer = multiserverEnabled;

		// The login token tells the server which row is the player's own.
		retrieveScoresWebRequest = new WebRequest<LeaderboardScoresResponse>("leaderboard/list", HttpRequestMethod.POST, request, true);
		while (!retrieveScoresWebRequest.IsDone())
		{
			yield return null;
		}

		var response = retrieveScoresWebRequest.GetResponse();
		retrieveScoresWebRequest = null;
		retrieveScoresRoutine = null;

		List<ScoreRankResponse> scores = null;
		if (response == null)
		{
			Debug.LogWarning("Unable to retrieve leaderboard scores, no response!");
		}
		else if (!string.IsNullOrEmpty(response.Error))
		{
			Debug.LogWarningFormat("Unable to retrieve leaderboard scores due to the following error: {0}", response.Error);
		}
		else if (response.content != null)
		{
			scores = response.content.scores;
		}
		if (callback != null)
		{
			callback(scores);
		}
	}
}

/// <summary>
/// Asks for a range of rows of one leaderboard; endRange -1 asks for every row from startRange.
/// </summary>
[Serializable]
public class LeaderboardRetrieveScoresRequest : BaseRequest
{
	public string leaderboardIdentifier = string.Empty;
	public int startRange = 0;
	public int endRange = -1;
	public bool multiServer;
}

/// <summary>
/// The requested rows of a leaderboard, best first; the list starts empty rather than null.
/// </summary>
[Serializable]
public class LeaderboardScoresResponse
{
	public List<ScoreRankResponse> scores = new List<ScoreRankResponse>();
}
