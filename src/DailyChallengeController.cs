/*
 * Runs the client side of a daily challenge mode: it downloads the day's races, keeps a local
 * clock in step with the server, matches the player against another player's ghost, submits scores
 * and hands out rewards for the previous day's rank. Initialization downloads the race data,
 * fetches day information, which starts the one-second timer, and then claims last-rank rewards.
 * The timer triggers a full reset when the server day ends. Many coroutines share the
 * dayIdentifier, the selected league and the ghost caches, and they wait on the
 * retrievingDailyChallengeRoutine field so that requests go out only after fresh day information
 * has arrived. A server error of "invalid_day" on any request resets the mode and downloads
 * everything again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CielaSpike;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.Networking;

internal class DailyChallengeController : Singleton<DailyChallengeController>
{
    /// <summary>
    /// Raised by the DailyChallengeState setter with the state just assigned.
    /// </summary>
    public delegate void OnDailyChallengeStateUpdatedEvent(DailyChallengeState newState);

    public event OnDailyChallengeStateUpdatedEvent OnDailyChallengeStateUpdated;

    /// <summary>
    /// Pass-through accessors to other singletons and the parsed settings sheet; they are read on
    /// every use, so nothing here is cached.
    /// </summary>
    private PlayerData PlayerData
    {
        get { return DataManager.PlayerData; }
    }

    private GameController GameController
    {
        get { return GameController.Instance; }
    }

    private TrackManager TrackManager
    {
        get { return TrackManager.Instance; }
    }

    private LevelManager LevelManager
    {
        get { return LevelManager.Instance; }
    }

    private SocialNetworkWrapper SocialWrapper
    {
        get { return SocialNetworkWrapper.Instance; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    /// <summary>
    /// Backing field for DailyChallengeState; it starts at None until the first download or
    /// initialization changes it.
    /// </summary>
    private DailyChallengeState dailyChallengeState = DailyChallengeState.None;

    public DailyChallengeState DailyChallengeState
    {
        get
        {
            return dailyChallengeState;
        }
        // Assigning the current value again is ignored, so listeners hear only real transitions
        // such as LoadingRace to NotYetStarted.
        private set
        {
            if (value == dailyChallengeState)
            {
                return;
            }
            dailyChallengeState = value;
            if (OnDailyChallengeStateUpdated != null)
            {
                OnDailyChallengeStateUpdated(dailyChallengeState);
            }
        }
    }

    public DailyChallengeLeague league { get; private set; }

    /// <summary>
    /// Replaced as a whole each time day information arrives; it holds whatever the server sent as
    /// yesterday's top players.
    /// </summary>
    public List<TopPlayerData> YesterdaysTopPlayerList = new List<TopPlayerData>();

    /// <summary>
    /// Set by GiveRewardBasedOnRankAndLeague; when several leagues are rewarded in one pass, the
    /// last one processed wins.
    /// </summary>
    public int LastRank { get; private set; }

    public DailyChallengePlayer CurrentOtherPlayer { get; private set; }

    public DailyChallengePlayer CurrentOwnPlayer { get; private set; }

    private DailyChallengeDownloadRaceResponse currentDailyChallengeData;

    private DailyChallengeRaceData selectedRaceData;

    /// <summary>
    /// Ghost of the matched opponent, keyed by that player's user id so StartGetGhostForUserRoutine
    /// can skip a download for the same user.
    /// </summary>
    private DownloadedGhostData cachedDownloadedGhostData = new DownloadedGhostData();

    public byte[] GhostData
    {
        get
        {
            return cachedDownloadedGhostData.ByteCode;
        }
    }

    /// <summary>
    /// Day id from the server, sent with most requests; raceIdentifier is a copy taken when a race
    /// starts, so a submission stays tied to that race's day.
    /// </summary>
    private string dayIdentifier = string.Empty;
    private string raceIdentifier = string.Empty;

    /// <summary>
    /// Read lazily from the settings sheet while still zero, so a zero setting makes every call
    /// read the sheet again.
    /// </summary>
    public TimeSpan ChallengeTimeSpan
    {
        get
        {
            if (challengeTimeSpan.TotalSeconds == 0)
            {
                challengeTimeSpan = new TimeSpan(DataSheet.Settings.GetInt("dailychallenge_server_reset_after_hours"), 0, 0);
            }
            return challengeTimeSpan;
        }
    }

    /// <summary>
    /// Seconds until the next server reset, found by reducing the time of day modulo the reset
    /// period. With 6 hours (21600 s) and a server time of 13:00:00 (46800 s), 46800 % 21600 =
    /// 3600, so the result is 21600 − 3600 − 1 = 17999.
    /// </summary>
    public int RemainingSeconds
    {
        get
        {
            // The result is cached per serverTime value, so repeated reads within one timer tick
            // skip the math; before the timer has run, both times are default and the cached 0 is
            // returned.
            if (lastServerTime == serverTime)
            {
                return cachedRemainingSeconds;
            }
            TimeSpan timeSpan = new TimeSpan(resetAfterHours, 0, 0);
            float totalSeconds = (float)timeSpan.TotalSeconds;
            // The extra −1 makes the value reach 0 during the last second of the period. For 24
            // hours, 23:59:59 gives 86400 − 86399 − 1 = 0, which ends TimerRoutine's loop.
            float remaining = totalSeconds - (float)(serverTime.TimeOfDay.TotalSeconds % totalSeconds) - 1f;
            cachedRemainingSeconds = (int)remaining;
            lastServerTime = serverTime;
            return cachedRemainingSeconds;
        }
    }

    private TimeSpan challengeTimeSpan;

    private DateTime serverTime;

    private DateTime lastServerTime = default(DateTime);

    private int cachedRemainingSeconds;

    /// <summary>
    /// Defaults to 1 hour until Start or initialization reads the setting.
    /// </summary>
    private int resetAfterHours = 1;

    private Coroutine serverTimerRoutine;

    /// <summary>
    /// Non-null only while GetDailyChallengeInfoRoutine runs; that routine clears it on every exit,
    /// and other routines poll it to wait for fresh day information.
    /// </summary>
    private Coroutine retrievingDailyChallengeRoutine;

    private Coroutine matchmakingRoutine;

    private WebRequest<DailyChallengeMatchResponse> matchmakingWebRequest;

    private Coroutine getscoresRoutine;

    private Coroutine getGhostRoutine;

    private WebRequest<GhostResponse> getGhostWebrequest;

    private Coroutine getLastRankAndGiveRewardsRoutine;

    /// <summary>
    /// The player's own ghost bytes from their best submitted run of this session, one entry per
    /// league.
    /// </summary>
    private Dictionary<DailyChallengeLeague, byte[]> cachedOwnHighscoreGhostData = new Dictionary<DailyChallengeLeague, byte[]>();

    /// <summary>
    /// Best score submitted this session per league; cleared when a new challenge day is detected,
    /// and used to drop runs that are not an improvement.
    /// </summary>
    private Dictionary<DailyChallengeLeague, float> sessionHighscore = new Dictionary<DailyChallengeLeague, float>();

    /// <summary>
    /// Unity runs this as a coroutine, polling each frame until the data sheet is loaded, then
    /// reads the reset period and starts in the Bronze league.
    /// </summary>
    private IEnumerator Start()
    {
        while (DataSheet == null)
        {
            yield return null;
        }
        resetAfterHours = DataSheet.Settings.GetInt("dailychallenge_server_reset_after_hours");
        league = DailyChallengeLeague.Bronze;
        yield break;
    }

    /// <summary>
    /// Public entry point; both callbacks are optional and run once initialization has finished.
    /// </summary>
    public void InitializeDailyChallengeMode(Action onSucces = null, Action onFail = null)
    {
        StartCoroutine(InitializeDailyChallengeInternal(onSucces, onFail));
    }

    /// <summary>
    /// With no race data yet, this downloads the races, fetches day information if no timer is
    /// running, and then claims last-rank rewards, yielding on each so they run in sequence. With
    /// data already present, it only returns the state to NotYetStarted.
    /// </summary>
    private IEnumerator InitializeDailyChallengeInternal(Action onSucces, Action onFail)
    {
        bool success = false;
        // Read again here because initialization can run before Start has read the setting.
        resetAfterHours = DataSheet.Settings.GetInt("dailychallenge_server_reset_after_hours");
        if (currentDailyChallengeData == null)
        {
            yield return StartCoroutine(DownloadCurrentDailyChallengeDataRoutine(delegate (bool wasSuccessful)
            {
                success = wasSuccessful;
            }));
            if (serverTimerRoutine == null)
            {
                // Skipped while the timer runs because that means day information is already
                // current. When it does run, its result overwrites the download result in success.
                yield return RetrieveDailyChallengeInfo(delegate (bool wasSuccessful)
                {
                    success = wasSuccessful;
                });
            }
            yield return GiveDailyChallengeRewardsIfAvailable();
        }
        else
        {
            DailyChallengeState = DailyChallengeState.NotYetStarted;
            success = true;
        }
        if (success)
        {
            // Forcing the reload reselects the race and refreshes the own player even when the
            // league has not changed.
            SetLeague(DailyChallengeModel.GetHighestUnlockedLeague(), true);
        }
        if (success && onSucces != null)
        {
            onSucces();
        }
        else if (onFail != null)
        {
            onFail();
        }
        yield break;
    }

    /// <summary>
    /// Restarts the info request and stores it in retrievingDailyChallengeRoutine, which other
    /// routines poll; returning the Coroutine lets callers yield on it.
    /// </summary>
    private Coroutine RetrieveDailyChallengeInfo(Action<bool> onComplete)
    {
        if (retrievingDailyChallengeRoutine != null)
        {
            StopCoroutine(retrievingDailyChallengeRoutine);
        }
        retrievingDailyChallengeRoutine = StartCoroutine(GetDailyChallengeInfoRoutine(onComplete));
        return retrievingDailyChallengeRoutine;
    }

    /// <summary>
    /// Clears day-scoped state, stops the timer and drops the race data. With both
    /// serverTimerRoutine and currentDailyChallengeData null, the following initialization
    /// downloads races and day information again.
    /// </summary>
    private void ResetDailyChallenge()
    {
        OnNewDailyChallengeDay();
        if (serverTimerRoutine != null)
        {
            StopCoroutine(serverTimerRoutine);
            serverTimerRoutine = null;
        }
        currentDailyChallengeData = null;
        InitializeDailyChallengeMode();
    }

    private void ResetPreviousLeagueRanksUnlockedToday()
    {
        PlayerData.PreviousDailyChallengeLeaguesRanksUnlockedToday.Clear();
    }

    public void FinishRace()
    {
        DailyChallengeState = DailyChallengeState.CompletedRace;
    }

    /// <summary>
    /// Uses the Facebook id when logged in, otherwise the guest id, and restarts the last-rank
    /// routine; the returned Coroutine lets InitializeDailyChallengeInternal and matchmaking wait
    /// for it.
    /// </summary>
    private Coroutine GiveDailyChallengeRewardsIfAvailable()
    {
        string userId = PlayerData.DaltavikUserId;
        if (SocialWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
        {
            userId = SocialWrapper.GetIdentifierFromNetwork(TSSocialNetwork.Facebook);
        }
        if (getLastRankAndGiveRewardsRoutine != null)
        {
            StopCoroutine(getLastRankAndGiveRewardsRoutine);
            getLastRankAndGiveRewardsRoutine = null;
        }
        getLastRankAndGiveRewardsRoutine = StartCoroutine(GetLastRankAndGiveRewardsRoutine(userId));
        return getLastRankAndGiveRewardsRoutine;
    }

    /// <summary>
    /// Requests the current day information. Each exit path clears retrievingDailyChallengeRoutine
    /// before calling back, so routines waiting on that field can continue.
    /// </summary>
    private IEnumerator GetDailyChallengeInfoRoutine(Action<bool> onComplete = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            retrievingDailyChallengeRoutine = null;
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }

        var webRequest = new WebRequest<DailyChallengeInfoResponse>("dailychallenge/getinformation", HttpRequestMethod.GET, null);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        if (response == null)
        {
            retrievingDailyChallengeRoutine = null;
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }
        if (response.content == null)
        {
            retrievingDailyChallengeRoutine = null;
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }
        // The timer is restarted from the server's current time, so the local clock is
        // resynchronized on every successful info request.
        if (serverTimerRoutine != null)
        {
            StopCoroutine(serverTimerRoutine);
        }
        serverTimerRoutine = StartCoroutine(TimerRoutine(response.content.CurrentDateTimeUTCNow));
        YesterdaysTopPlayerList.Clear();
        YesterdaysTopPlayerList.AddRange(response.content.YesterdayTop3Players);
        dayIdentifier = response.content.DayIdentifier;
        retrievingDailyChallengeRoutine = null;
        if (onComplete != null)
        {
            onComplete(true);
        }
        yield break;
    }

    /// <summary>
    /// Treats the server value as a binary-encoded DateTime. If the stored day number differs,
    /// new-day cleanup runs, where −1 means no day has been stored yet. The clock then advances one
    /// real-time second per tick until RemainingSeconds reaches 0.
    /// </summary>
    private IEnumerator TimerRoutine(long utcNow)
    {
        serverTime = DateTime.FromBinary(utcNow);
        int dayOfTheYear = serverTime.DayOfYear;
        if (dayOfTheYear != PlayerData.DaynumberDailyChallenge && PlayerData.DaynumberDailyChallenge != -1)
        {
            OnNewDailyChallengeDay();
        }
        PlayerData.DaynumberDailyChallenge = dayOfTheYear;
        GameController.SavePlayerData();
        // A do-while, so at least one second passes before RemainingSeconds is checked.
        do
        {
            yield return CoroutineUtil.WaitForSecondsRealtime(1);
            serverTime = serverTime.AddSeconds(1);
        }
        while (RemainingSeconds > 0);
        // The reset runs only when no level is loaded or the current game has finished; during a
        // running race the timer ends without a reset.
        if (LevelManager.Instance == null || LevelManager.Instance.GameState == GameState.Finished)
        {
            ResetDailyChallenge();
        }
        yield break;
    }

    /// <summary>
    /// Clears the per-day rank unlocks and the session high scores, so the first run of a new day
    /// can be submitted again.
    /// </summary>
    private void OnNewDailyChallengeDay()
    {
        ResetPreviousLeagueRanksUnlockedToday();
        sessionHighscore.Clear();
        if (GameController.debugMessagesActive)
        {
            Debug.Log("New daily challenge day!");
        }
    }

    /// <summary>
    /// Fetches the player's final rank from the previous day for each league and grants the
    /// matching rewards.
    /// </summary>
    private IEnumerator GetLastRankAndGiveRewardsRoutine(string userId)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to get last rank, user is not connected!");
            yield break;
        }
        // Waits for the info request so that dayIdentifier is current before it is sent.
        while (retrievingDailyChallengeRoutine != null)
        {
            yield return null;
        }

        string leaderboardIdentifier = GetLeaderboardIdentifier();
        var req = new DailyChallengeLastRankRequest();
        req.GuestUserId = PlayerData.DaltavikUserId;
        req.LeaderboardIdentifier = leaderboardIdentifier;
        req.DayIdentifier = dayIdentifier;

        var webRequest = new WebRequest<DailyChallengeLastRankResponse>("dailychallenge/getlastrank", HttpRequestMethod.POST, req, true);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        if (response == null)
        {
            yield break;
        }
        if (!string.IsNullOrEmpty(response.Error))
        {
            // "invalid_day" means the local day is stale, so everything is reloaded;
            // "no_last_rank_available" is the normal case of a player with no rank, so it is not
            // logged.
            if (response.Error == "invalid_day")
            {
                ResetDailyChallenge();
                yield break;
            }
            else
            {
                if (response.Error == "no_last_rank_available")
                {
                    yield break;
                }
                Debug.LogErrorFormat("Unable to retrieve last score due to the following error: {0}", new object[]
                {
                    response.Error
                });
                yield break;
            }
        }
        if (response.content == null)
        {
            yield break;
        }
        foreach (var responseData in response.content.lastRankDataList)
        {
            if (responseData == null)
            {
                continue;
            }
            GiveRewardBasedOnRankAndLeague(responseData.rank, responseData.league);
        }
        // The waits after granting rewards keep this coroutine alive until reward screens close,
        // so a matchmaking search yielding on it does not start over a reward popup.
        yield return CoroutineUtil.WaitForSeconds(0.5f);
        while (RewardManager.Instance == null)
        {
            yield return null;
        }
        while (RewardManager.Instance.RewardScreenIsShowing)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Looks up the reward for the given rank and league in the data sheet and passes it to
    /// RewardManager with the DailyChallenge source.
    /// </summary>
    internal void GiveRewardBasedOnRankAndLeague(int rank, DailyChallengeLeague league)
    {
        DataReward rewardByRankAndLeague = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(rank, league);
        LastRank = rank;
        RewardManager.Instance.Reward(RewardSource.DailyChallenge, rewardByRankAndLeague, "DailyChallenge", string.Empty, null, 0, false);
    }

    /// <summary>
    /// Downloads the day's race list. The state is set to LoadingRace before the request and to
    /// NotYetStarted only after data arrives.
    /// </summary>
    private IEnumerator DownloadCurrentDailyChallengeDataRoutine(Action<bool> onComplete = null)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to download daily challenge data, user is not connected!");
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }
        DailyChallengeState = DailyChallengeState.LoadingRace;

        var webRequest = new WebRequest<DailyChallengeDownloadRaceResponse>("dailychallenge/download", HttpRequestMethod.GET, null);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        bool success = false;
        var response = webRequest.GetResponse();
        // A response with an error string counts as a failure; a missing response or missing
        // content is handled in the else branch.
        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            Debug.LogError("Downloading of endless tracks for daily challenge failed due to reason : " + response.error);
            success = false;
        }
        else
        {
            var downloadResponse = response != null ? response.content : null;
            if (downloadResponse == null)
            {
                Debug.LogError("Unable to retrieve download data!");
                success = false;
            }
            else
            {
                currentDailyChallengeData = downloadResponse;
                DailyChallengeState = DailyChallengeState.NotYetStarted;

                // Must run after currentDailyChallengeData is assigned, because it returns early
                // while that field is null.
                SetRaceForCurrentLeague();

                success = true;
            }
        }
        if (onComplete != null)
        {
            onComplete.Invoke(success);
        }
        yield break;
    }

    /// <summary>
    /// Shows a cancellable popup while searching; cancelling it stops the search. The callback
    /// closes the popup and, for "invalid_day", shows the ended popup.
    /// </summary>
    internal void StartMatchmakingSearch(Action matchFoundCallBack, Action dailyChallengeEndedCallback = null)
    {
        Debug.Log("Matchmaking Popup: Show");
        PopupUtil.Show("downloading_match_with_x", delegate
        {
            Debug.Log("Matchmaking Popup: Canceled");
            StopMatchMakingSearch();
        }, true);

        StartMatchmakingSearch((errorCode) =>
        {
            Debug.Log("Matchmaking Popup: Hide");
            PopupUtil.Close("downloading_match_with_x", true, PopupActionType.Close);
            if (errorCode == "invalid_day")
            {
                PopupUtil.Show("dailychallenge_ended", dailyChallengeEndedCallback, true);
            }
            else
            {
                // Every code other than "invalid_day" reaches matchFoundCallBack, including
                // failures; on those paths the routine has already set CurrentOtherPlayer to null.
                if (matchFoundCallBack != null)
                {
                    matchFoundCallBack();
                }
            }
        });
    }

    /// <summary>
    /// Stops any running search first. The routine is started through StartCoroutineAsync, so it
    /// begins off the main thread.
    /// </summary>
    private void StartMatchmakingSearch(Action<string> errorCode)
    {
        if (matchmakingRoutine != null)
        {
            StopMatchMakingSearch();
        }
        matchmakingRoutine = this.StartCoroutineAsync(StartMatchmakingRoutine(errorCode));
    }

    internal void StopMatchMakingSearch()
    {
        if (matchmakingWebRequest != null && !matchmakingWebRequest.IsDone())
        {
            matchmakingWebRequest.Abort();
        }
        if (matchmakingRoutine != null)
        {
            StopCoroutine(matchmakingRoutine);
            matchmakingRoutine = null;
        }
    }

    /// <summary>
    /// Finds an opponent whose score lies within the league's allowed range above the player's own
    /// score, then parses that opponent's ghost.
    /// </summary>
    private IEnumerator StartMatchmakingRoutine(Action<string> errorCode)
    {
        // Moves to the main thread before touching Unity APIs such as internetReachability and
        // yielding on coroutines.
        yield return Ninja.JumpToUnity;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to find a match for dialy challenge, user is not connected!");
            CurrentOtherPlayer = null;
            errorCode("no_internet");
            yield break;
        }
        // Waits for pending day information and reward screens so the request carries the current
        // dayIdentifier.
        if (retrievingDailyChallengeRoutine != null)
        {
            yield return retrievingDailyChallengeRoutine;
        }
        if (getLastRankAndGiveRewardsRoutine != null)
        {
            yield return getLastRankAndGiveRewardsRoutine;
        }
        yield return null;

        float ownScore = 0;
        if (CurrentOwnPlayer != null)
        {
            ownScore = CurrentOwnPlayer.Score;
        }

        var matchmakingRequest = new DailyChallengeMatchmakingRequest();
        matchmakingRequest.League = league.GetIdentifier();
        matchmakingRequest.Score = ownScore;
        // Upper bound of the search window. With an own score of 1200 and a league maximum
        // difference of 300, the server is asked for opponents up to 1500.
        matchmakingRequest.MaxScore = ownScore + DailyChallengeModel.GetMaxScoreDifference(league);
        matchmakingRequest.DayIdentifier = dayIdentifier;
        matchmakingRequest.GameVersion = Application.version;

        matchmakingWebRequest = new WebRequest<DailyChallengeMatchResponse>("dailychallenge/matchmaking", HttpRequestMethod.POST, matchmakingRequest, false, Constants.C_MAX_TIMEOUT_WEBREQUESTS);
        while (!matchmakingWebRequest.IsDone())
        {
            yield return null;
        }
        yield return null;

        var response = matchmakingWebRequest.GetResponse();
        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            CurrentOtherPlayer = null;
            if (response.Error == "invalid_day")
            {
                ResetDailyChallenge();
            }
            errorCode(response.Error);
            yield break;
        }
        var downloadResponse = response != null ? response.content : null;
        if (downloadResponse == null)
        {
            CurrentOtherPlayer = null;
            errorCode("exception");
        }
        else
        {
            // The opponent is recorded and the cache user id is set before parsing; the JSON is
            // then parsed on a background thread, and control returns to the main thread before
            // the bytes are stored and the callback runs.
            SelectNewPlayer(downloadResponse.UserId, downloadResponse.PlayerName, downloadResponse.CharacterId, downloadResponse.RideId, downloadResponse.Score, downloadResponse.isFacebookUser, downloadResponse.FinishTime);
            cachedDownloadedGhostData.UserId = downloadResponse.UserId;
            yield return Ninja.JumpBack;

            SerializedGhostData deserializedGhostData = JsonUtility.FromJson<SerializedGhostData>(downloadResponse.JSONGhostData);
            yield return Ninja.JumpToUnity;
            cachedDownloadedGhostData.ByteCode = deserializedGhostData.Data;
            // An empty string signals success to the public StartMatchmakingSearch callback.
            errorCode(string.Empty);
        }
        yield break;
    }

    /// <summary>
    /// Loads the selected race's randomized endless track into the game; both the downloaded data
    /// and a selected race are required, otherwise it logs and returns.
    /// </summary>
    public void InsertEndlessTrackForSelectedDailyChallengeRace()
    {
        if (currentDailyChallengeData == null)
        {
            Debug.LogError("No daily challenge data has been found, make sure we have received daily challenge data from the server!");
            return;
        }
        if (selectedRaceData == null)
        {
            Debug.LogError("No current race has been selected, please select a race!");
            return;
        }
        // Only MULTIVERSE builds take the world from the race data; other game types always use
        // world 1.
        if (Constants.GAME_TYPE == GameType.MULTIVERSE)
        {
            PlayerData.SelectedWorldIndex = selectedRaceData.WorldNumber;
        }
        else
        {
            PlayerData.SelectedWorldIndex = 1;
        }
        GameController.SetEndlessTrackData(selectedRaceData.RandomizedEndlesTrack);
        TrackManager.InsertEndlessIndexOrder(selectedRaceData.RandomizedIndexOrder);
    }

    /// <summary>
    /// Facebook users are identified by their user id, so that id doubles as FacebookId for them.
    /// The own player is refreshed as well so both sides are current for the race.
    /// </summary>
    public void SelectNewPlayer(string userId, string playerName, string characterId, string rideId, float score, bool isFacebookUser, float finishTime = -1)
    {
        string facebookId = string.Empty;
        if (isFacebookUser)
        {
            facebookId = userId;
        }
        CurrentOtherPlayer = new DailyChallengePlayer
        {
            PlayerId = userId, PlayerName = playerName, Score = score, FinishTime = finishTime, FacebookId = facebookId, CharId = characterId, RideId = rideId
        };
        if (!string.IsNullOrEmpty(facebookId))
        {
            CurrentOtherPlayer.ReloadFacebookData();
        }
        UpdateOwnPlayer();
    }

    /// <summary>
    /// Restarts the ghost download for the given user, aborting any request still in flight.
    /// </summary>
    internal void StartGetGhostForUser(string otherUserId, Action<byte[]> ghostCallback)
    {
        if (getGhostRoutine != null)
        {
            StopGetGhostForUser();
        }
        getGhostRoutine = StartCoroutine(StartGetGhostForUserRoutine(otherUserId, ghostCallback));
    }

    internal void StopGetGhostForUser()
    {
        if (getGhostWebrequest != null && !getGhostWebrequest.IsDone())
        {
            getGhostWebrequest.Abort();
        }
        if (getGhostRoutine != null)
        {
            StopCoroutine(getGhostRoutine);
            getGhostRoutine = null;
        }
    }

    /// <summary>
    /// Returns the cached ghost without a request when it belongs to the same user and has bytes.
    /// When offline it exits without calling the callback.
    /// </summary>
    private IEnumerator StartGetGhostForUserRoutine(string otherUserId, Action<byte[]> ghostCallback)
    {
        if (cachedDownloadedGhostData.UserId == otherUserId && cachedDownloadedGhostData.ByteCode != null)
        {
            if (ghostCallback != null)
            {
                ghostCallback(cachedDownloadedGhostData.ByteCode);
            }
            yield break;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to download ghost data, user is not connected!");
            yield break;
        }
        while (retrievingDailyChallengeRoutine != null)
        {
            yield return null;
        }

        DailyChallengeState = DailyChallengeState.LoadingRace;
        var ghostRequest = new DailyChallengeGhostRequest();
        ghostRequest.League = league.GetIdentifier();
        ghostRequest.UserId = otherUserId;
        ghostRequest.DayIdentifier = dayIdentifier;

        getGhostWebrequest = new WebRequest<GhostResponse>("dailychallenge/downloadghostdata", HttpRequestMethod.POST, ghostRequest, false, Constants.C_MAX_TIMEOUT_WEBREQUESTS);
        while (!getGhostWebrequest.IsDone())
        {
            yield return null;
        }

        var response = getGhostWebrequest.GetResponse();
        if (response != null && !string.IsNullOrEmpty(response.Error))
        {
            if (response.Error == "invalid_day")
            {
                ResetDailyChallenge();
                ghostCallback(null);
            }
            else if (GameController.debugMessagesActive)
            {
                Debug.LogError("Downloading of ghost data for daily challenge failed due to reason : " + response.Error);
            }
            // The cache user id is cleared on every failure so the next call for this user
            // downloads again.
            cachedDownloadedGhostData.UserId = string.Empty;
            ghostCallback(null);
        }
        else
        {
            var downloadResponse = response != null ? response.content : null;
            if (downloadResponse == null)
            {
                Debug.LogError("Unable to retrieve download data!");
                cachedDownloadedGhostData.UserId = string.Empty;
                ghostCallback(null);
            }
            else
            {
                string jsonGhostdata = downloadResponse.JSONGhostData;
                SerializedGhostData deserializedGhostData = JsonUtility.FromJson<SerializedGhostData>(jsonGhostdata);
                cachedDownloadedGhostData.UserId = otherUserId;
                cachedDownloadedGhostData.ByteCode = deserializedGhostData.Data;
                ghostCallback(deserializedGhostData.Data);
            }
        }
        yield break;
    }

    /// <summary>
    /// Clearing only the user id makes the next StartGetGhostForUser miss the cache; GhostData
    /// keeps returning the old bytes until a new ghost is stored.
    /// </summary>
    public void ClearDownloadedGhostCache()
    {
        cachedDownloadedGhostData.UserId = string.Empty;
    }

    public void SubmitLeaderboardScore(float score, float finishTime = -1)
    {
        StartCoroutine(SubmitScoreInternalRoutine(score, finishTime));
    }

    /// <summary>
    /// Submits a run only if it beats this session's best for the current league. With a session
    /// best of 900, a score of 850 ends here without a request.
    /// </summary>
    private IEnumerator SubmitScoreInternalRoutine(float score, float finishTime)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }

        string leaderboardIdentifier = GetLeaderboardIdentifier();
        float sessionHighscoreValue = 0;
        sessionHighscore.TryGetValue(league, out sessionHighscoreValue);
        if (score <= sessionHighscoreValue)
        {
            yield break;
        }
        // The ghost and session best are recorded before the server answers, so they hold even if
        // the submission then fails.
        byte[] ghostByteData = LevelManager.GetGhostData();
        if (!cachedOwnHighscoreGhostData.ContainsKey(league))
        {
            cachedOwnHighscoreGhostData.Add(league, ghostByteData);
        }
        else
        {
            cachedOwnHighscoreGhostData[league] = ghostByteData;
        }
        if (!sessionHighscore.ContainsKey(league))
        {
            sessionHighscore.Add(league, score);
        }
        else
        {
            sessionHighscore[league] = score;
        }

        byte[] ownGhostData;
        if (!cachedOwnHighscoreGhostData.TryGetValue(league, out ownGhostData))
        {
            ownGhostData = LevelManager.GetGhostData();
            cachedOwnHighscoreGhostData.Add(league, ownGhostData);
        }
        var ghostData = new SerializedGhostData() { Data = ownGhostData };
        string JSONGhostdata = JsonUtility.ToJson(ghostData);

        // The character's and ride's current upgrade levels are sent with the score.
        string characterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        string rideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        int balanceLevel = PlayerData.CharacterUnlocks.GetBalanceRecord(characterId).upgradeLevel;
        int boostLevel = PlayerData.CharacterUnlocks.GetBoostRecord(characterId).upgradeLevel;
        int specialLevel = PlayerData.CharacterUnlocks.GetSpecialRecord(characterId).upgradeLevel;
        int accelerationLevel = PlayerData.RideUnlocks.GetAccelerationRecord(rideId).upgradeLevel;
        int speedLevel = PlayerData.RideUnlocks.GetSpeedRecord(rideId).upgradeLevel;
        int strengthLevel = PlayerData.RideUnlocks.GetStrengthRecord(rideId).upgradeLevel;

        var request = new DailyChallengeLeaderboardScoreRequest();
        request.LeaderboardIdentifier = leaderboardIdentifier;
        request.Score = score;
        request.FinishTime = finishTime;
        // Uses CurrentOwnPlayer's ids, so that object must already exist; UpdateOwnPlayer, run via
        // SetLeague during initialization, creates it.
        request.GuestUserId = CurrentOwnPlayer.PlayerId;
        request.CharacterId = CurrentOwnPlayer.CharId;
        request.RideId = CurrentOwnPlayer.RideId;
        request.PlayerLevel = PlayerData.Experience.PlayerLevel;
        request.JSONGhostData = JSONGhostdata;
        request.statBalance = balanceLevel;
        request.statBoost = boostLevel;
        request.statSpecial = specialLevel;
        request.statAcceleration = accelerationLevel;
        request.statSpeed = speedLevel;
        request.statStrength = strengthLevel;
        // Sends raceIdentifier, the day on which the race started, so a run that crosses the reset
        // is checked by the server against its own day.
        request.DayIdentifier = raceIdentifier;
        request.IsVIP = PlayerData.HasVIPSubscription;
        request.GameVersion = Application.version;

        var webRequest = new WebRequest<BoolResponse>("dailychallenge/submitscore", HttpRequestMethod.POST, request, true);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        bool error = response != null && !string.IsNullOrEmpty(response.Error);
        if (error)
        {
            string errorString = response.Error;
            // "score_is_not_higher" is expected when the server already holds a better score; only
            // other errors are logged as failures.
            if (errorString == "invalid_day")
            {
                ResetDailyChallenge();
            }
            else if (errorString == "score_is_not_higher")
            {
                if (GameController.debugMessagesActive)
                {
                    Debug.Log("Score is not higher! Not updating leaderboard data!");
                }
            }
            else
            {
                Debug.LogError("Submitting of leaderboard score response : " + response.content);
            }
        }
        else
        {
            // When the cached opponent ghost is the player's own, guest or Facebook id, it is
            // replaced with the new run so replays show the latest best.
            if (cachedDownloadedGhostData.UserId == CurrentOwnPlayer.PlayerId || cachedDownloadedGhostData.UserId == CurrentOwnPlayer.FacebookId)
            {
                cachedDownloadedGhostData.ByteCode = ownGhostData;
            }
        }
        yield break;
    }

    /// <summary>
    /// Restarts the leaderboard fetch; only one runs at a time.
    /// </summary>
    internal void GetScores(Action<DailyChallengeScoreRanksResponse> leaderboardListResponse)
    {
        if (getscoresRoutine != null)
        {
            StopCoroutine(getscoresRoutine);
            getscoresRoutine = null;
        }
        getscoresRoutine = StartCoroutine(GetScoresRoutine(leaderboardListResponse));
    }

    internal void StopGetScoreRoutine()
    {
        if (getscoresRoutine != null)
        {
            StopCoroutine(getscoresRoutine);
            getscoresRoutine = null;
        }
    }

    /// <summary>
    /// Fetches ranks 0 to 50 of the current league's board, including the player's own entry. It
    /// waits until both day information and race data are present.
    /// </summary>
    private IEnumerator GetScoresRoutine(Action<DailyChallengeScoreRanksResponse> leaderboardListResponse)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            yield break;
        }
        while (retrievingDailyChallengeRoutine != null || currentDailyChallengeData == null)
        {
            yield return null;
        }
        string leaderboardIdentifier = GetLeaderboardIdentifier();
        string localUserId = PlayerData.DaltavikUserId;

        var request = new DailyChallengeRetrieveScoresRequest();
        request.guestUserId = localUserId;
        request.leaderboardIdentifier = leaderboardIdentifier;
        request.startRange = 0;
        request.endRange = 50;
        request.includeSelf = true;
        request.DayIdentifier = dayIdentifier;
        request.GameVersion = Application.version;

        var webRequest = new WebRequest<DailyChallengeScoreRanksResponse>("dailychallenge/list", HttpRequestMethod.POST, request, true);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        // When no response arrives, the callback is not called at all.
        if (response == null)
        {
            yield break;
        }

        DailyChallengeScoreRanksResponse contentResponse = null;
        // Without an error the content is used. With an error other than "invalid_day",
        // contentResponse stays null and the callback receives null.
        if (string.IsNullOrEmpty(response.Error))
        {
            if (response.content != null)
            {
                contentResponse = response.content;
            }
        }
        else if (response.Error == "invalid_day")
        {
            ResetDailyChallenge();
            if (leaderboardListResponse != null)
            {
                leaderboardListResponse(null);
            }
            yield break;
        }
        if (contentResponse != null)
        {
            var scoreResponse = contentResponse.ownScore;
            if (scoreResponse != null)
            {
                // The own player is rebuilt from the server's record, so a FacebookId set earlier
                // by UpdateOwnPlayer is kept only if the server flags a Facebook user.
                CurrentOwnPlayer = new DailyChallengePlayer { Score = scoreResponse.Score, PlayerName = scoreResponse.Name, PlayerId = scoreResponse.UserId, CharId = scoreResponse.CharacterId, RideId = scoreResponse.RideId };
                if (scoreResponse.IsFacebookUser)
                {
                    CurrentOwnPlayer.FacebookId = scoreResponse.UserId;
                }
                if (!string.IsNullOrEmpty(CurrentOwnPlayer.FacebookId))
                {
                    CurrentOwnPlayer.ReloadFacebookData();
                }
            }
        }
        if (leaderboardListResponse != null)
        {
            leaderboardListResponse(contentResponse);
        }
        yield break;
    }

    /// <summary>
    /// Returns whether the league was applied. A change clears the opponent ghost cache, because
    /// ghost requests are made per league, then refreshes the own player and the selected race.
    /// </summary>
    public bool SetLeague(DailyChallengeLeague newLeague, bool forceReload = false)
    {
        if (league == newLeague && !forceReload)
        {
            return false;
        }
        ClearDownloadedGhostCache();
        league = newLeague;
        UpdateOwnPlayer();
        if (GameController.debugMessagesActive)
        {
            Debug.LogFormat("Set the league to {0}", new object[]
            {
                newLeague
            });
        }
        SetRaceForCurrentLeague();
        return true;
    }

    /// <summary>
    /// Asks the server whether this app version is accepted for the downloaded track pieces.
    /// </summary>
    public void HasValidGameversionForTrackpieces(Action<bool, bool> hasCorrectVersionCallback)
    {
        StartCoroutine(HasValidGameversionForTrackpiecesRoutine(hasCorrectVersionCallback));
    }

    /// <summary>
    /// The callback's first bool is the server's answer; the second is true when no usable response
    /// arrived, and in that case the first is false.
    /// </summary>
    private IEnumerator HasValidGameversionForTrackpiecesRoutine(Action<bool, bool> hasCorrectVersionCallback)
    {
        var request = new StringRequest();
        request.data = Application.version;

        var webRequest = new WebRequest<BoolResponse>("settings/trackpiecesgameversion", HttpRequestMethod.GET, request);
        while (!webRequest.IsDone())
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        if (response == null)
        {
            hasCorrectVersionCallback.Invoke(false, true);
        }
        else if (response.content != null)
        {
            hasCorrectVersionCallback.Invoke(response.content.data, false);
        }
        else
        {
            hasCorrectVersionCallback.Invoke(false, true);
        }
        yield break;
    }

    /// <summary>
    /// Picks the race whose League string equals the current league's localization key. If none
    /// matches, it falls back to the race at the league's enum value as an index, then to the first
    /// race. With an empty list, the previous selection is kept.
    /// </summary>
    private void SetRaceForCurrentLeague()
    {
        var currentLeagueIndex = (int)league;
        if (currentDailyChallengeData == null)
        {
            return;
        }
        string localizationKey = DailyChallengeModel.GetLocalizationKey(league);
        bool found = false;
        for (int i = 0; i < currentDailyChallengeData.RaceData.Count; i++)
        {
            DailyChallengeRaceData raceData = currentDailyChallengeData.RaceData[i];
            if (raceData == null || raceData.League != localizationKey)
            {
                continue;
            }
            found = true;
            selectedRaceData = raceData;
            break;
        }
        if (!found)
        {
            // Example: a league whose enum value is 2 with no matching key takes RaceData[2] when
            // IsInRange accepts 2.
            if (currentDailyChallengeData.RaceData.IsInRange<DailyChallengeRaceData>(currentLeagueIndex))
            {
                selectedRaceData = currentDailyChallengeData.RaceData[currentLeagueIndex];
            }
            else if (currentDailyChallengeData.RaceData.IsInRange<DailyChallengeRaceData>(0))
            {
                Debug.LogErrorFormat("No race found for index {0} , falling back to the first race!", currentLeagueIndex);
                selectedRaceData = currentDailyChallengeData.RaceData[0];
            }
            else
            {
                Debug.LogError("Race data was empty! No Races found for current daily challenge!");
            }
        }
    }

    /// <summary>
    /// Creates the own player if needed and refreshes its guest id, skins and name from local data.
    /// FacebookId is written only while logged in to Facebook.
    /// </summary>
    internal void UpdateOwnPlayer()
    {
        if (CurrentOwnPlayer == null)
        {
            CurrentOwnPlayer = new DailyChallengePlayer();
        }
        CurrentOwnPlayer.PlayerId = PlayerData.DaltavikUserId;
        CurrentOwnPlayer.CharId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        CurrentOwnPlayer.RideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        if (SocialWrapper.IsLoggedInToNetwork(TSSocialNetwork.Facebook))
        {
            string identifierFromNetwork = SocialWrapper.GetIdentifierFromNetwork(TSSocialNetwork.Facebook);
            CurrentOwnPlayer.FacebookId = identifierFromNetwork;
        }
        CurrentOwnPlayer.PlayerName = GetOwnPlayerName();
        if (!string.IsNullOrEmpty(CurrentOwnPlayer.FacebookId))
        {
            CurrentOwnPlayer.ReloadFacebookData();
        }
    }

    /// <summary>
    /// Each league has its own board, named "DailyChallenge_" plus the league identifier.
    /// </summary>
    private string GetLeaderboardIdentifier()
    {
        return string.Format("DailyChallenge_{0}", league.GetIdentifier());
    }

    /// <summary>
    /// Falls back to "Guest " plus at most the first 8 characters of the guest id. For example, a
    /// 12-character id "a1b2c3d4e5f6" gives "Guest a1b2c3d4". A non-empty Facebook name always
    /// takes precedence.
    /// </summary>
    public static string GetOwnPlayerName()
    {
        string daltavikUserId = DailyChallengeController.Instance.PlayerData.DaltavikUserId;
        string playerName = (daltavikUserId.Length <= 8) ? string.Format("Guest {0}", daltavikUserId) : string.Format("Guest {0}", daltavikUserId.Substring(0, 8));
        string nameFromNetwork = DailyChallengeController.Instance.SocialWrapper.GetNameFromNetwork(TSSocialNetwork.Facebook);
        return string.IsNullOrEmpty(nameFromNetwork) ? playerName : nameFromNetwork;
    }

    /// <summary>
    /// Call when a race begins so its later score submission carries that race's day.
    /// </summary>
    public void SetStartedRaceIdentifier()
    {
        raceIdentifier = dayIdentifier;
    }

    /// <summary>
    /// Mutable struct held in a field and updated in place; copying it into a local would leave the
    /// field's values unchanged.
    /// </summary>
    private struct DownloadedGhostData
    {
        public string UserId;
        public byte[] ByteCode;
    }
}
