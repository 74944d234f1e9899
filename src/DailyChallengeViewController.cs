/*
 * Runs the daily challenge screen. It fills the prize slots, yesterday's top players, the league
 * tabs, a lock/notification overlay and a countdown for the league selected in
 * DailyChallengeController, and it passes race, observe and replay actions to that controller and
 * the navigation stack. Selecting a league goes through ClickedLeagueTab, which calls the
 * controller's SetLeague and then UpdateValues. UpdateValues works out the lock and overlay state
 * once and hands it to the prize, top-player, tab and notification helpers. A ghost request flows
 * from the replay popup to SelectNewPlayer and StartGetGhostForUser. A load callback then closes
 * the download popup and either pushes ride selection or starts observer mode.
 * hasOpenedReplayPopup and lastRemainingSeconds are the only state kept between these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ExtensionMethods;
using TSGUI;

/// <summary>
/// Controller for managing daily distance challenge races. Also used in observer "mode".
/// </summary>
public partial class DailyChallengeViewController : TSViewController
{
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private DailyChallengeController DailyChallengeController { get { return Singleton<DailyChallengeController>.Instance; } }

    private GameController GameController { get { return Singleton<GameController>.Instance; } }

    /// <summary>
    /// Awake points this table's ghost button at the replay popup, and ClickedLeagueTab reloads it
    /// with UpdateValues as the completion callback.
    /// </summary>
    [Header("Internal elements")]
    [SerializeField]
    private DailyChallengeTableViewHandler dailychallengeTableviewHandler;


    /// <summary>
    /// For each tab entry, UpdateTabs turns on ActiveTab when the entry's league is the selected
    /// one and turns on InactiveTab otherwise, so each non-null entry shows one of the two.
    /// </summary>
    [Header("List")]
    [SerializeField]
    // Set up this fieldvia the editor
    private List<LeagueTabObject> leagueTabs = new List<LeagueTabObject>();
    /// <summary>
    /// Only ActiveTab is used from these entries; it is switched on for the league the notification
    /// overlay refers to and off for the rest.
    /// </summary>
    [SerializeField]
    // Set up this fieldvia the editor
    private List<LeagueTabObject> leagueIcons = new List<LeagueTabObject>();
    /// <summary>
    /// Slots are indexed by rank minus one, so slot 0 shows rank 1; ranks with no matching slot are
    /// not displayed.
    /// </summary>
    [SerializeField]
    // Set up this fieldvia the editor
    private List<YesterdayTopPlayerEntry> yesterdayTopPlayers = new List<YesterdayTopPlayerEntry>();

    [Header("Text")]
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text timeleftText;
    /// <summary>
    /// UpdatePrizes fills these three slots with the rewards for ranks 1, 2 and 3 of the selected
    /// league.
    /// </summary>
    [SerializeField]
    private DailyPrizeObject firstprize;
    [SerializeField]
    private DailyPrizeObject secondprize;
    [SerializeField]
    private DailyPrizeObject thirdprize;
    [SerializeField]
    private Text requiredLevelForLeagueText;
    [SerializeField]
    private Text notificationPlayerLevelText;

    /// <summary>
    /// UpdateValues picks one of these sprites per league; any other league value leaves the header
    /// sprite as it was.
    /// </summary>
    [Header("Images & Sprites")]
    [SerializeField]
    private Image headerImageObject;
    [SerializeField]
    private Sprite bronzeHeaderSprite;
    [SerializeField]
    private Sprite silverHeaderSprite;
    [SerializeField]
    private Sprite goldHeaderSprite;

    [Header("GameObject")]
    [SerializeField]
    private GameObject timeleftParentObject;
    /// <summary>
    /// Shown while the challenge state is LoadingRace or None, driven by the state event subscribed
    /// in Awake.
    /// </summary>
    [SerializeField]
    private Button loadingButton;
    [SerializeField]
    private GameObject raceButtonParentObject;
    [SerializeField]
    private GameObject notificationContainerObject;
    [SerializeField]
    private GameObject previousWinnersParentObj;
    [SerializeField]
    private GameObject tabsParentObj;

    [Header("External Elements.")]
    [SerializeField]
    private SelectionViewController selectionViewController;
    [SerializeField]
    private DailyChallengeRewardsPopupViewController dailychallengeRewardViewController;
    [SerializeField]
    private PopupReplayViewController replayPopupViewController;
    [SerializeField]
    private PlayerStatsViewController playerStatsViewController;

    /// <summary>
    /// The seconds value last written to the timer text. It starts at 0, so nothing is written
    /// while the controller also reports 0.
    /// </summary>
    private int lastRemainingSeconds;
    private Action externalBackButtonAction;
    /// <summary>
    /// Set when the replay popup is pushed, so ViewWillDisappear leaves the match list active
    /// underneath it.
    /// </summary>
    private bool hasOpenedReplayPopup;

    /// <summary>
    /// The event subscription here is paired with the removal in OnDestroy, so the controller stops
    /// calling UpdateLoadingButton on a destroyed view.
    /// </summary>
    void Awake()
    {
        if (dailychallengeTableviewHandler != null)
        {
            dailychallengeTableviewHandler.OnClickedDownloadGhostButton = OnClickedShowReplayPopup;
        }
        if (DailyChallengeController != null)
        {
            DailyChallengeController.OnDailyChallengeStateUpdated += UpdateLoadingButton;
        }
    }

    void OnDestroy()
    {
        if (DailyChallengeController != null)
        {
            DailyChallengeController.OnDailyChallengeStateUpdated -= UpdateLoadingButton;
        }
    }

    /// <summary>
    /// SetActive is only called when the current active flag differs from the wanted one, so
    /// repeated state events with the same value cause no changes.
    /// </summary>
    private void UpdateLoadingButton(DailyChallengeState dailyChallengeState)
    {
        bool loadingButtonShouldBeActive = dailyChallengeState == DailyChallengeState.LoadingRace
            || dailyChallengeState == DailyChallengeState.None;
        if (loadingButton != null && loadingButton.gameObject.activeSelf != loadingButtonShouldBeActive)
        {
            loadingButton.gameObject.SetActive(loadingButtonShouldBeActive);
        }
    }

    /// <summary>
    /// Passes the force flag so the view refreshes even when SetLeague returns false, for example
    /// when the highest unlocked league is already selected.
    /// </summary>
    private void OpenMatchList()
    {
        dailychallengeTableviewHandler.gameObject.SetActive(true);
        DailyChallengeLeague highestLeague = DailyChallengeModel.GetHighestUnlockedLeague();
        ClickedLeagueTab(highestLeague, true);
    }

    private void CloseMatchList()
    {
        dailychallengeTableviewHandler.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the rank slots from yesterday's list, using only the entries for the selected league.
    /// The container is hidden if none of those entries land in a slot.
    /// </summary>
    private void UpdateTop3Players()
    {
        DailyChallengeLeague currentLeague = DailyChallengeController.league;
        List<TopPlayerData> topPlayers = DailyChallengeController.YesterdaysTopPlayerList;

        // An empty list returns before anything is toggled, so the container and slots keep
        // whatever state they had.
        if (topPlayers.Count < 1)
        {
            return;
        }

        // Turn on the top-3 container
        if (previousWinnersParentObj != null)
        {
            previousWinnersParentObj.SetActive(true);
        }

        // Turn off the top rank objects
        for (int i = 0; i < yesterdayTopPlayers.Count; i++)
        {
            YesterdayTopPlayerEntry entry = yesterdayTopPlayers[i];
            entry.parentObj.SetActive(false);
        }

        int displayTopRanks = yesterdayTopPlayers.Count;
        int updatedRankDataCount = 0;
        for (int i = 0; i < topPlayers.Count; i++)
        {
            TopPlayerData topPlayerData = topPlayers[i];
            if (topPlayerData == null)
            {
                continue;
            }
            if (topPlayerData.league != currentLeague)
            {
                continue;
            }
            // Ranks are 1-based. With three slots, rank 1 goes to slot 0 and rank 3 to slot 2,
            // while rank 0 or 4 fails IsInRange and is skipped.
            int correctedRank = topPlayerData.rank - 1;
            if (yesterdayTopPlayers.IsInRange(correctedRank))
            {
                YesterdayTopPlayerEntry rankEntry = yesterdayTopPlayers[correctedRank];
                // Something has to exist here!
                rankEntry.parentObj.SetActive(true);

                string name = string.Empty;
                // Every occurrence of "Guest" is replaced, so "Guest123" becomes "玩家123"; other
                // names are used as they are.
                if (topPlayerData.name.Contains("Guest"))
                {
                    name = topPlayerData.name.Replace("Guest", "玩家");
                }
                else
                {
                    name = topPlayerData.name;
                }

                // Counted as soon as an entry has a slot, before its texts are written, so any
                // placed entry keeps the container visible.
                updatedRankDataCount++;
                // A level of -1 hides the level badge for this slot instead of showing a number.
                if (topPlayerData.playerLevel != -1)
                {
                    string level = topPlayerData.playerLevel.ToString();

                    rankEntry.playerLevel.text = level;
                    rankEntry.playerlevelParentObj.SetActive(true);
                }
                else
                {
                    rankEntry.playerlevelParentObj.SetActive(false);
                }

                // Names longer than 15 characters are cut to their first 10 plus "..". A
                // 16-character name becomes 12 characters, while a 15-character name stays whole.
                if (name.Length > 15)
                {
                    name = name.Remove(10);
                    name += "..";
                }

                rankEntry.playerName.text = name;
            }
        }

        // The container was turned on before filling; it ends up hidden when no entry matched the
        // selected league.
        if (previousWinnersParentObj != null)
        {
            previousWinnersParentObj.SetActive(updatedRankDataCount > 0);
        }
    }
    /// <summary>
    /// The helpers run in this order, each reading the controller's current league; the race
    /// button, title and header sprite follow.
    /// </summary>
    private void UpdateValues()
    {
        DailyChallengeLeague currentLeague = DailyChallengeController.league;
        bool currentLeagueIsUnlocked = DailyChallengeModel.IsLeagueUnlocked(DailyChallengeController.league);
        DailyChallengeLeague highestUnlockedLeague = DailyChallengeModel.GetHighestUnlockedLeague();
        string headerTitle = TSLocalization.GetTranslation(DailyChallengeModel.GetLocalizationKey(currentLeague));
        // The overlay shows when the selected league is locked. It also shows when the league is
        // unlocked but isn't the highest unlocked one and isn't listed in PlayerData's
        // PreviousDailyChallengeLeaguesRanksUnlockedToday.
        bool shouldShowNotificationOverlay = !currentLeagueIsUnlocked
            || (highestUnlockedLeague != currentLeague && !PlayerData.PreviousDailyChallengeLeaguesRanksUnlockedToday.Contains(currentLeague));

        UpdatePrizes();
        UpdateTop3Players();
        UpdateTabs();
        UpdateNotificationAndLoadingTexts(shouldShowNotificationOverlay, currentLeagueIsUnlocked, highestUnlockedLeague);

        // Update race button
        if (raceButtonParentObject != null)
        {
            // The race button is the inverse of the overlay, so it can't be used on a league that
            // shows the notification.
            raceButtonParentObject.SetActive(!shouldShowNotificationOverlay);
        }

        // Update title
        if (titleText != null)
        {
            titleText.text = headerTitle;
        }

        // Handle header image
        if (headerImageObject != null)
        {
            switch (currentLeague)
            {
                case DailyChallengeLeague.Gold:
                    headerImageObject.sprite = goldHeaderSprite;
                    break;
                case DailyChallengeLeague.Silver:
                    headerImageObject.sprite = silverHeaderSprite;
                    break;

                case DailyChallengeLeague.Bronze:
                    headerImageObject.sprite = bronzeHeaderSprite;
                    break;
            }
        }
    }

    /// <summary>
    /// Each rank is looked up on its own for the selected league. A null reward leaves that slot as
    /// it was, because SetHeaderPrize returns early on null.
    /// </summary>
    private void UpdatePrizes()
    {
        if (firstprize != null)
        {
            DataReward rewardData = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(1, DailyChallengeController.league);
            firstprize.SetHeaderPrize(rewardData);
        }
        if (secondprize != null)
        {
            DataReward rewardData = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(2, DailyChallengeController.league);
            secondprize.SetHeaderPrize(rewardData);
        }
        if (thirdprize != null)
        {
            DataReward rewardData = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(3, DailyChallengeController.league);
            thirdprize.SetHeaderPrize(rewardData);
        }
    }

    /// <summary>
    /// With no container assigned, the whole method is skipped, including the icon and level texts.
    /// </summary>
    private void UpdateNotificationAndLoadingTexts(bool shouldShowNotificationOverlay, bool currentLeagueIsUnlocked, DailyChallengeLeague highestUnlockedLeague)
    {
        if (notificationContainerObject == null)
        {
            return;
        }

        DailyChallengeLeague currentLeague = DailyChallengeController.league;
        notificationContainerObject.SetActive(shouldShowNotificationOverlay);

        // For an unlocked league the icons mark the highest unlocked league; for a locked league
        // they mark the locked league itself.
        DailyChallengeLeague viewedLeague = currentLeagueIsUnlocked ? highestUnlockedLeague : currentLeague;
        if (shouldShowNotificationOverlay)
        {
            // Turn on/off the correct Current handler
            for (int i = 0; i < leagueIcons.Count; i++)
            {
                LeagueTabObject iconHandler = leagueIcons[i];
                if (iconHandler == null)
                {
                    continue;
                }
                if (iconHandler.ActiveTab != null)
                {
                    iconHandler.ActiveTab.SetActive(iconHandler.League == viewedLeague);
                }
            }


            // Current player level
            if (notificationPlayerLevelText != null)
            {
                // Starts as the player's own level; the locked-league branch below overwrites it
                // with the level needed to unlock.
                notificationPlayerLevelText.text = PlayerData.Experience.PlayerLevel.ToString();
            }

            // hasn't been unlocked!
            if (requiredLevelForLeagueText != null)
            {
                // Shown only when the selected league is locked, with the unlock level formatted
                // into the league_requirement text.
                requiredLevelForLeagueText.gameObject.SetActive(!currentLeagueIsUnlocked);
                if (requiredLevelForLeagueText.gameObject.activeSelf)
                {
                    // Current & Future leagues
                    int levelToUnlock = DailyChallengeModel.GetUnlockLevel(DailyChallengeController.league);
                    requiredLevelForLeagueText.text = string.Format(TSLocalization.GetTranslation("league_requirement"), levelToUnlock);

                    if (notificationPlayerLevelText != null)
                    {
                        notificationPlayerLevelText.text = levelToUnlock.ToString();
                    }
                }
            }

            // The selected league has been unlocked, show text about the highest unlocked league
            if (requiredLevelForLeagueText != null && currentLeagueIsUnlocked)
            {
                requiredLevelForLeagueText.gameObject.SetActive(highestUnlockedLeague != currentLeague);
                if (requiredLevelForLeagueText.gameObject.activeSelf)
                {
                    string unlockedLeagueKey = DailyChallengeModel.GetLocalizationKey(highestUnlockedLeague);
                    requiredLevelForLeagueText.text = string.Format(TSLocalization.GetTranslation("league_unlocked"), TSLocalization.GetTranslation(unlockedLeagueKey));
                }
            }
        }
    }

    /// <summary>
    /// Non-null tabs are expected to have both ActiveTab and InactiveTab set, because both are used
    /// without a null check.
    /// </summary>
    private void UpdateTabs()
    {
        if (tabsParentObj != null)
        {
            tabsParentObj.SetActive(true);
        }

        for (int i = 0; i < leagueTabs.Count; i++)
        {
            LeagueTabObject tab = leagueTabs[i];
            if (tab != null)
            {
                tab.ActiveTab.SetActive(tab.League == DailyChallengeController.league);
                tab.InactiveTab.SetActive(tab.League != DailyChallengeController.league);
            }
        }
    }

    /// <summary>
    /// Runs every frame, but UpdateTimerValue only writes text when the remaining second count
    /// changes.
    /// </summary>
    private void Update()
    {
        if (timeleftText != null)
        {
            UpdateTimerValue();
        }
    }

    private void UpdateTimerValue()
    {
        if (timeleftText == null)
        {
            return;
        }

        if (lastRemainingSeconds == DailyChallengeController.RemainingSeconds)
        {
            return;
        }

        // The timer parent is switched on when the first new value arrives and then left on.
        if (timeleftParentObject != null && !timeleftParentObject.activeSelf)
        {
            timeleftParentObject.SetActive(true);
        }

        lastRemainingSeconds = DailyChallengeController.RemainingSeconds;
        timeleftText.text = TimeToStringUtil.SecondsToStringHHMMSS(lastRemainingSeconds);
    }

    /// <summary>
    /// Asks the controller to check the game version and continues in OnValidGameVersionChecked
    /// when the check reports back.
    /// </summary>
    private void DownloadDailyChallengeDataIfValidGameVersion()
    {
        DailyChallengeController.HasValidGameversionForTrackpieces(OnValidGameVersionChecked);
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Only remove the back action if it is still ours.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        // While the replay popup covers this view, the match list stays active so it is still
        // there when the popup closes.
        if (!hasOpenedReplayPopup)
        {
            CloseMatchList();
        }

        base.ViewWillDisappear(animated);
    }

    /// <summary>
    /// Inserts the track for the selected race, then pushes ride selection in DailyChallenge mode.
    /// It is used both after matchmaking and after a raced ghost loads.
    /// </summary>
    private void StartDailyChallengeRace()
    {
        DailyChallengeController.InsertEndlessTrackForSelectedDailyChallengeRace();
        selectionViewController.SetSelection(LevelSelectionType.DailyChallenge, SelectionType.Ride);
        NavigationController.PushViewController(selectionViewController);
    }

    /// <summary>
    /// When SetLeague returns false and no force is given, nothing refreshes. Otherwise the view
    /// refreshes at once and again when the table reload calls back.
    /// </summary>
    private void ClickedLeagueTab(DailyChallengeLeague league, bool forceUpdateValues = false)
    {
        if (!DailyChallengeController.SetLeague(league))
        {
            if (!forceUpdateValues)
            {
                return;
            }
        }

        UpdateValues();
        dailychallengeTableviewHandler.ReloadData(UpdateValues);
    }

    /// <summary>
    /// The league tab buttons, which refresh only when ClickedLeagueTab decides to.
    /// </summary>
    public void OnClickedSilverLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Silver);
    }

    public void OnClickedGoldLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Gold);
    }

    public void OnClickedBronzeLeague()
    {
        ClickedLeagueTab(DailyChallengeLeague.Bronze);
    }

    /// <summary>
    /// The controller runs matchmaking and is given StartDailyChallengeRace to call when it
    /// completes.
    /// </summary>
    public void OnClickedRaceButton()
    {
        DailyChallengeController.StartMatchmakingSearch(StartDailyChallengeRace);
    }

    public void OnClickedPrizesInfoButton()
    {
        if (dailychallengeRewardViewController == null)
        {
            return;
        }

        NavigationController.PushViewController(dailychallengeRewardViewController);
    }

    /// <summary>
    /// Selects the tapped player in the controller before the popup opens. The popup's race and
    /// observe answers then go to the ghost download paths, and a false answer does nothing.
    /// </summary>
    public void OnClickedShowReplayPopup(DailyChallengeCellData cellData)
    {
        if (replayPopupViewController == null)
        {
            return;
        }

        // Select this player's persistent data!
        DailyChallengeController.SelectNewPlayer(cellData.UserId, cellData.Name, cellData.characterIdentifier, cellData.RideIdentifier,
            cellData.Score, cellData.IsFacebookUser, cellData.FinishTime);

        // Set before the push so ViewWillDisappear, triggered by showing the popup, does not close
        // the match list.
        hasOpenedReplayPopup = true;
        replayPopupViewController.SetStatData(cellData);
        replayPopupViewController.SetButtonCallbacks(willRace =>
        {
            if (willRace)
            {
                OnClickedRaceAgainstGhost(cellData.UserId);
            }
        }, willObserve =>
        { 
            if (willObserve)
            {
                OnClickedObserveGhost(cellData.UserId);
            }
        }
        );

        NavigationController.PushViewController(replayPopupViewController);
    }

    /// <summary>
    /// Shows a download popup whose action stops the ghost request, then starts the download with
    /// the race callback.
    /// </summary>
    private void OnClickedRaceAgainstGhost(string userId)
    {
        PopupUtil.Show("downloading_match_with_x", () =>
        {
            DailyChallengeController.StopGetGhostForUser();
        }, true);
        
        DailyChallengeController.StartGetGhostForUser(userId, OnDailyChallengeGhostLoaded);
    }

    /// <summary>
    /// Same download flow as racing, but the loaded ghost is handed to the observer callback.
    /// </summary>
    private void OnClickedObserveGhost(string userId)
    {
        PopupUtil.Show("downloading_match_with_x", () =>
        {
            DailyChallengeController.StopGetGhostForUser();
        }, true);

        DailyChallengeController.StartGetGhostForUser(userId, OnObserveDailyChallengeGhostLoaded);
    }

    private void OpenAppStoreAndGoBack()
    {
        RateAppView.OpenAppStore();
        Back();
    }

    /// <summary>
    /// Editor-assigned references for one rank slot; playerlevelParentObj is hidden when that
    /// player's level is -1.
    /// </summary>
    [Serializable]
    public class YesterdayTopPlayerEntry
    {
        public GameObject parentObj;
        public GameObject playerlevelParentObj;
        public Text playerName;
        public Text playerLevel;
    }

    /// <summary>
    /// The download popup is closed first in every case. Null data shows a failure popup and skips
    /// the race; otherwise the race starts the same way as after matchmaking.
    /// </summary>
    private void OnDailyChallengeGhostLoaded(byte[] ghostData) 
    {
        PopupUtil.Close("downloading_match_with_x", true, PopupActionType.Close);
        if (ghostData == null)
        {
            PopupUtil.Show("failed_download_ghost");
            if (GameController.debugMessagesActive)
            {
                Debug.LogError("Error occured when downloading ghost data!");
            }
            return;
        }

        StartDailyChallengeRace();
    }
    /// <summary>
    /// Same null handling as the race path. On success it inserts the selected race's track and
    /// starts observer mode instead of pushing ride selection.
    /// </summary>
    private void OnObserveDailyChallengeGhostLoaded(byte[] ghostData) 
    {
        PopupUtil.Close("downloading_match_with_x", true, PopupActionType.Close);
        if (ghostData == null)
        {
            PopupUtil.Show("failed_download_ghost");
            if (GameController.debugMessagesActive)
            {
                Debug.LogError("Error occured when downloading ghost data!");
            }
            return;
        }

        DailyChallengeController.InsertEndlessTrackForSelectedDailyChallengeRace();
        GameController.StartObserverWithGameMode(GameMode.DailyChallenge);
    }
}
