/*
 * Level-creator screen that downloads a shared level by an 8-character code. A submitted code is
 * stored, marked new and length-checked before a request. A repeat request for the last downloaded
 * code reuses the stored response; otherwise the screen checks connectivity and starts a
 * coroutine. The coroutine shows a downloading popup for three seconds, calls ucl/download and
 * maps errors to popups. A successful response is checked against the app version, written to
 * PlayerData and saved as a track before moving on to ride selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class DownloadLevelCreatorViewController : LevelCreatorViewController
{
    [SerializeField]
    private InputField inputField;

    private Coroutine downloadLevelRoutine;

    private string enteredCode;
    private bool isNewCode;
    private UCLDownloadResponse latestContent;

    public override void ViewDidDisappear(bool animated)
    {
        this.inputField.text = string.Empty;
        base.ViewDidDisappear(animated);
    }

    public void Download_EnterCodeValueSubmitted(string enteredCode)
    {
        // Resubmitting the same code does nothing; a different code sets isNewCode so the stored
        // response is bypassed.
        if (this.enteredCode == enteredCode)
        {
            return;
        }
        this.enteredCode = enteredCode;
        this.isNewCode = true;
        // During a navigation transition the code is still recorded, so a later
        // Download_RequestDownloadLevel call can use it.
        if (base.NavigationController.IsInTransition)
        {
            return;
        }
        if (enteredCode.Length != 8)
        {
            PopupUtil.Show("levelcreator_invalidkey", null, true);
        }
        else
        {
            this.Download_RequestDownloadLevel();
        }
    }

    public void Download_RequestDownloadLevel()
    {
        if (base.NavigationController.IsInTransition)
        {
            return;
        }
        // A download already in flight blocks a second one.
        if (this.downloadLevelRoutine != null)
        {
            return;
        }
        // Reuses the stored response without a network call only when no new code was submitted
        // and the stored level's id equals the entered code with the "UCL_" prefix.
        if (!this.isNewCode && this.latestContent != null && this.latestContent.uclViewData != null && "UCL_" + this.enteredCode == this.latestContent.uclViewData.UclId)
        {
            this.HandleDownloadSuccessResponse(this.latestContent);
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupUtil.Show("error_nointernet", null, true);
            return;
        }
        // Clears the stored response before requesting; only a successful download fills it again.
        this.isNewCode = false;
        this.latestContent = null;
        this.downloadLevelRoutine = base.StartCoroutine(this.Download_RequestDownloadLevelRoutine());
    }

    private IEnumerator Download_RequestDownloadLevelRoutine()
    {
        PopupUtil.Show("levelcreator_downloading", null, true);
        // Waits three seconds in real time, unaffected by time scale, before sending the request.
        yield return CoroutineUtil.WaitForSecondsRealtime(3f);
        PopupUtil.Close("levelcreator_downloading", true, PopupActionType.Close);
        string fullCode = "UCL_" + this.enteredCode;
        WebRequest<UCLDownloadResponse> request = new WebRequest<UCLDownloadResponse>("ucl/download", HttpRequestMethod.GET, new StringRequest
        {
            data = fullCode
        }, false, 0);
        // Polls once per frame until the request finishes.
        while (!request.IsDone())
        {
            yield return null;
        }
        WebResponse<UCLDownloadResponse> response = request.GetResponse();
        if (response == null)
        {
            PopupUtil.Show("error_generic", null, true);
        }
        else if (!string.IsNullOrEmpty(response.Error))
        {
            if (response.Error == "invalid_key")
            {
                PopupUtil.Show("levelcreator_invalidkey", null, true);
            }
            else if (response.Error == "key_not_found" || response.Error == "empty_data")
            {
                PopupUtil.Show("levelcreator_levelnotfound", null, true);
            }
            else
            {
                PopupUtil.Show("error_generic", null, true);
            }
        }
        else
        {
            this.latestContent = response.content;
            this.HandleDownloadSuccessResponse(response.content);
        }
        // Reset after every outcome, including errors, so another download can start.
        this.downloadLevelRoutine = null;
        yield break;
    }

    private void HandleDownloadSuccessResponse(UCLDownloadResponse content)
    {
        if (content.uclViewData != null)
        {
            // A negative comparison result clears the stored response and shows the app-update
            // popup instead of opening the level.
            int versionOrder = VersionComparer.CompareVersions(Application.version, content.uclViewData.AppVersion);
            if (versionOrder < 0)
            {
                this.latestContent = null;
                PopupUtil.Show("PopupUCLAppUpdate", null, true);
                return;
            }
            this.PlayerData.selectedLocalTrackName = content.uclViewData.UclId;
            this.PlayerData.selectedLocalTrackRating = content.uclViewData.RatingScore;
            this.PlayerData.selectedLocalTrackCreatorId = content.uclViewData.CreatorId;
        }
        else
        {
            // Without view data, the track name falls back to the entered code with the "UCL_"
            // prefix.
            this.PlayerData.selectedLocalTrackName = "UCL_" + this.enteredCode;
        }
        this.PlayerData.userCreatedSource = NavigateToType.LevelCreator_Download;
        Track.SaveJson("ucl_downloaded", content.data);
        DaltavikEvents.TrackUCLDownloadEvent();
        this.ContinueToRideSelect(LevelSelectionType.UserCreated);
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }
}
