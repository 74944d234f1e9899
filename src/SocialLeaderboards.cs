/*
 * Submits scores to and reads scores from the platform leaderboards through Unity's Social API,
 * and caches the last list it read for two minutes. A read takes this path: RetrieveScores signs
 * in, then LoadScores calls OnSocialScoresRetrieved, which asks LoadUsers for the players' names
 * and continues in OnUsersRetrieved, which builds the list of ScoreRankResponse and hands it to
 * the caller. retrieveScoreCallback is set for the whole read, so only one read runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialLeaderboards : Singleton<SocialLeaderboards>
{

    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

	/// <summary>
	/// endlessId is used directly as an index into this array, so with one entry only id 0 maps to
	/// a leaderboard.
	/// </summary>
	private string[] leaderboardIdentifiers = new string[]
	{
		"YOUR_LEADERBOARD_ID"	// The endless leaderboard for endless 1
    };

    /// <summary>
    /// Number of rows asked for. It is also the rank past which the local player's own score takes
    /// the last row.
    /// </summary>
    private const int C_leaderboardSize = 6;
    private string cachedIdentifier;
    /// <summary>
    /// Reset to the default DateTime when a read starts, so the cache counts as stale until
    /// OnUsersRetrieved stamps it.
    /// </summary>
    private DateTime cachedLeaderboardTime;
    private List<ScoreRankResponse> cachedLeaderboards;
    /// <summary>
    /// Non-null only while a read is in flight. RetrieveScores checks it as a busy flag.
    /// </summary>
    private Action<List<ScoreRankResponse>> retrieveScoreCallback;

    public void SubmitScore(int endlessId, long score, Action<bool> callback)
    {
        StartCoroutine(SubmitScoreRoutine(endlessId, score, callback));
    }

    private IEnumerator SubmitScoreRoutine(int endlessId, long score, Action<bool> callback)
    {
        // An id past the end of the array fails at once, before any sign-in is tried.
        if (endlessId >= leaderboardIdentifiers.Length)
        {
            Debug.LogError("SubmitScore::Invalid endless id for leaderboards. " + endlessId);
            callback?.Invoke(false);
            yield break;
        }

        bool isAuthenticated = false;
        // The coroutine waits for the sign-in routine, and the lambda records its result for the
        // check below.
        yield return SocialAuth.Instance.Authenticate(false, success => { isAuthenticated = success; });
        if (!isAuthenticated)
        {
            callback(false);
            yield break;
        }

        var socialIdentifier = leaderboardIdentifiers[endlessId];
        Debug.LogFormat("SubmitScore::Reporting score with identifier \"{0}\"", socialIdentifier);
        // The platform's completion result goes straight to the caller's callback.
        Social.ReportScore(score, socialIdentifier, callback);
    }

    public void RetrieveScores(int endlessId, Action<List<ScoreRankResponse>> callback)
    {
        // While a read is in flight, a second request is dropped and its callback is never called.
        if (retrieveScoreCallback != null)
            return;

        string identifier = leaderboardIdentifiers[endlessId];
        if (cachedIdentifier == identifier)
        {
            // The cache holds for two minutes per identifier: a list read 90 seconds ago is
            // returned at once, while one read 3 minutes ago is fetched again.
            if (cachedLeaderboardTime > DateTime.UtcNow.AddMinutes(-2d))
            {
                callback(cachedLeaderboards);
                return;
            }
        }

        SocialAuth.Instance.Authenticate(true, success =>
        {
            // On a failed sign-in the callback is not called, and retrieveScoreCallback stays
            // null.
            if (!success)
                return;

            retrieveScoreCallback = callback;
            cachedIdentifier = identifier;
            cachedLeaderboards = null;
            cachedLeaderboardTime = new DateTime();
            activeLeaderboard = Social.CreateLeaderboard();
            activeLeaderboard.id = cachedIdentifier;

            // On iOS the range starts at 1 and on other platforms at 0; both ask for
            // C_leaderboardSize rows.
            if (Constants.OPERATING_TYPE == OperatingType.IOS)
                activeLeaderboard.range = new UnityEngine.SocialPlatforms.Range(1, C_leaderboardSize);
            else
                activeLeaderboard.range = new UnityEngine.SocialPlatforms.Range(0, C_leaderboardSize);

            activeLeaderboard.timeScope = TimeScope.AllTime;
            activeLeaderboard.userScope = UserScope.Global;

            // The read continues in OnSocialScoresRetrieved.
            activeLeaderboard.LoadScores(OnSocialScoresRetrieved);
        });
    }

    /// <summary>
    /// On failure, clearing cachedIdentifier forces a fresh read next time. cachedLeaderboards was
    /// set to null when the read started, so the caller receives null.
    /// </summary>
    private void OnSocialScoresRetrieved(bool success)
    {
        if (!success)
        {
            activeLeaderboard = null;
            cachedIdentifier = null;
            retrieveScoreCallback?.Invoke(cachedLeaderboards);
            retrieveScoreCallback = null;
            return;
        }

        // The user ids of the loaded scores are gathered so that LoadUsers can resolve their
        // display names.
        string[] ids = new string[activeLeaderboard.scores.Length];
		for (int i = 0; i < activeLeaderboard.scores.Length; i++)
			ids[i] = activeLeaderboard.scores[i].userID;

		Social.LoadUsers(ids, OnUsersRetrieved);
    }

    private void OnUsersRetrieved(IUserProfile[] userProfiles)
    {
        // A profile with an empty name is shown as the localized "unknown" text plus "_" and its
        // id.
        string unknownPrefix = TSLocalization.GetTranslation("unknown", true) + "_";
        Dictionary<string, string> userNames = new Dictionary<string, string>();
		for (int i = 0; i < userProfiles.Length; i++)
		{
			string userName = unknownPrefix + userProfiles[i].id;
			if (!string.IsNullOrEmpty(userProfiles[i].userName))
				userName = userProfiles[i].userName;

			// Dictionary.Add throws if LoadUsers returns the same profile id twice.
			userNames.Add(userProfiles[i].id, userName);
		}

		cachedLeaderboards = new List<ScoreRankResponse>();
		for (int j = 0; j < activeLeaderboard.scores.Length; j++)
		{
			var score = activeLeaderboard.scores[j];
			string identifier = activeLeaderboard.scores[j].userID;
			// A score whose user is missing from the returned profiles gets only the prefix as its
			// name.
			string name = unknownPrefix;
			if (userNames.ContainsKey(identifier))
				name = userNames[identifier];

			if (GameController.debugMessagesActive)
				Debug.Log("scores[" + j + "] = " + score.rank + ", " + score.value + ", " + name);

			// The entry counts as the local player's when its name equals the local user's display
			// name.
			var response = new ScoreRankResponse(score, name, name == Social.localUser.userName);
			cachedLeaderboards.Add(response);
		}

		if (GameController.debugMessagesActive)
			Debug.Log("localUserScore = " + activeLeaderboard.localUserScore.rank + ", " + activeLeaderboard.localUserScore.value + ", " + Social.localUser.userName);

		// If the player ranks below the shown rows, the last row is swapped for their own score.
		// With 6 rows and the player at rank 40, the list shows ranks 1 to 5 and then 40.
		if (activeLeaderboard.localUserScore.rank > C_leaderboardSize)
		{
			ScoreRankResponse res = new ScoreRankResponse();
			res.Rank = activeLeaderboard.localUserScore.rank;
			res.Name = Social.localUser.userName;
			res.Score = activeLeaderboard.localUserScore.value;
			cachedLeaderboards[cachedLeaderboards.Count - 1] = res;
		}

		// This stamp starts the two-minute cache window checked in RetrieveScores.
		cachedLeaderboardTime = DateTime.UtcNow;
		activeLeaderboard = null;
        // The callback is cleared after it is called, which lets the next RetrieveScores go ahead.
        retrieveScoreCallback?.Invoke(cachedLeaderboards);
        retrieveScoreCallback = null;
    }

    private ILeaderboard activeLeaderboard;
}
