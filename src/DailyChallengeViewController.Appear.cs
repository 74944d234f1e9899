using TSGUI;

/// <summary>
/// Opening the daily challenge screen: the track pieces version check, then the day's challenge
/// from the server, then the match list of the highest unlocked league.
/// </summary>
public partial class DailyChallengeViewController : TSViewController
{
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // The delegate is created once, so ViewWillDisappear can recognise it as this view's.
        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = Back;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        UpdateLoadingButton(DailyChallengeController.DailyChallengeState);

        // Coming back from the replay popup, the match list is still open and its data current.
        if (hasOpenedReplayPopup)
        {
            hasOpenedReplayPopup = false;
            UpdateValues();
            return;
        }

        DownloadDailyChallengeDataIfValidGameVersion();
    }

    /// <summary>
    /// A valid version loads the day's challenge and opens the match list. A failed check, or a
    /// failed load, shows the generic error and leaves the screen; an outdated version asks to
    /// update the app.
    /// </summary>
    private void OnValidGameVersionChecked(bool hasCorrectVersion, bool hasError)
    {
        if (hasCorrectVersion)
        {
            DailyChallengeController.InitializeDailyChallengeMode(OpenMatchList, OnDailyChallengeLoadFailed);
            return;
        }

        if (hasError)
        {
            OnDailyChallengeLoadFailed();
            return;
        }

        DailyChallengeController.StopGetScoreRoutine();
        PopupUtil.Show("PopupAppUpdate", OpenAppStoreAndGoBack, Back, true);
    }

    private void OnDailyChallengeLoadFailed()
    {
        PopupUtil.Show("error_generic", Back, true);
    }
}
