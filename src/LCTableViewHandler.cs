using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

/// <summary>
/// A list of the level creator's shared levels, filled from the level creator server each time its
/// screen shows. A level of the list is downloaded and played (through the ride selection), or
/// rated up or down once. Sits beside the screen's LevelCreatorViewController, which tells it when
/// the screen goes.
/// </summary>
public abstract class LCTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
	private const string RATED_KEY_PREFIX = "ucl_rated_";
	private const string DOWNLOADED_TRACK_NAME = "ucl_downloaded";

	[SerializeField]
	private EnhancedScroller enhancedScroller;
	[SerializeField]
	private LCTableViewCell cellPrefab;
	[SerializeField]
	private float cellViewSize = 160f;
	[Tooltip("Shown while the list loads.")]
	[SerializeField]
	private GameObject loadingObject;
	[Tooltip("Shown when the loaded list holds no level.")]
	[SerializeField]
	private GameObject emptyListObject;

	private readonly List<UCLViewResponse> views = new List<UCLViewResponse>();
	private LevelCreatorViewController levelCreatorViewController;
	private WebRequest<UCLViewsResponse> listRequest;
	private Coroutine listRoutine;
	private Coroutine downloadRoutine;
	private Coroutine rateRoutine;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }

	/// <summary>
	/// The server path of this list.
	/// </summary>
	protected abstract string ListPath { get; }

	/// <summary>
	/// Where a level played from this list came from.
	/// </summary>
	protected abstract NavigateToType Source { get; }

	private void Awake()
	{
		levelCreatorViewController = GetComponent<LevelCreatorViewController>();
	}

	private void OnEnable()
	{
		if (enhancedScroller != null)
		{
			enhancedScroller.Delegate = this;
		}
		ReloadList();
	}

	private void OnDisable()
	{
		StopRequests();
	}

	/// <summary>
	/// Asks the server for the list again; offline, the player is told.
	/// </summary>
	public void ReloadList()
	{
		if (listRoutine != null)
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET);
			return;
		}

		listRoutine = StartCoroutine(LoadListRoutine());
	}

	/// <summary>
	/// The screen goes: requests under way are dropped and the loading sign is hidden.
	/// </summary>
	public void OnViewWillDisappear()
	{
		StopRequests();
	}

	/// <summary>
	/// A list cell's play button: the level is downloaded and the ride selection opens for it.
	/// </summary>
	public void OnCellPlayClicked(UCLViewResponse view)
	{
		if (view == null || downloadRoutine != null || string.IsNullOrEmpty(view.UclId))
		{
			return;
		}

		if (levelCreatorViewController == null || levelCreatorViewController.NavigationController == null || levelCreatorViewController.NavigationController.IsInTransition)
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET);
			return;
		}

		downloadRoutine = StartCoroutine(DownloadRoutine(view.UclId));
	}

	/// <summary>
	/// A list cell's rate button: the player rates the level up (yes) or down (no), once.
	/// </summary>
	public void OnCellRateClicked(UCLViewResponse view)
	{
		if (view == null || rateRoutine != null || HasRated(view.UclId))
		{
			return;
		}

		PopupUtil.Show(PopupUtil.POPUP_RATE_LEVEL, () => RateLevel(view.UclId, true), () => RateLevel(view.UclId, false));
	}

	/// <summary>
	/// Whether this player has rated the level.
	/// </summary>
	public bool HasRated(string uclId)
	{
		return !string.IsNullOrEmpty(uclId) && PlayerPrefs.GetInt(RATED_KEY_PREFIX + uclId, 0) != 0;
	}

	/// <summary>
	/// Sends the player's rating of a level; one rating a level.
	/// </summary>
	public void RateLevel(string uclId, bool isRatedUp)
	{
		if (string.IsNullOrEmpty(uclId) || rateRoutine != null || HasRated(uclId))
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET);
			return;
		}

		rateRoutine = StartCoroutine(RateRoutine(uclId, isRatedUp));
	}

	#region Requests

	private IEnumerator LoadListRoutine()
	{
		SetActive(loadingObject, true);
		SetActive(emptyListObject, false);

		listRequest = new WebRequest<UCLViewsResponse>(ListPath, HttpRequestMethod.GET, new BaseRequest(), false, 0);
		while (!listRequest.IsDone())
		{
			yield return null;
		}

		WebResponse<UCLViewsResponse> response = listRequest.GetResponse();
		listRequest = null;
		listRoutine = null;
		SetActive(loadingObject, false);

		if (response == null || !string.IsNullOrEmpty(response.Error))
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC);
			yield break;
		}

		views.Clear();
		if (response.content != null && response.content.views != null)
		{
			for (int i = 0; i < response.content.views.Count; i++)
			{
				if (response.content.views[i] != null && !string.IsNullOrEmpty(response.content.views[i].UclId))
				{
					views.Add(response.content.views[i]);
				}
			}
		}

		SetActive(emptyListObject, views.Count == 0);
		if (enhancedScroller != null)
		{
			enhancedScroller.ReloadData();
		}
	}

	private IEnumerator DownloadRoutine(string uclId)
	{
		PopupUtil.Show(PopupUtil.POPUP_LOADING_LEVEL_CREATOR);

		WebRequest<UCLDownloadResponse> request = new WebRequest<UCLDownloadResponse>("ucl/download", HttpRequestMethod.GET, new StringRequest
		{
			data = uclId
		}, false, 0);
		while (!request.IsDone())
		{
			yield return null;
		}

		PopupUtil.Close(PopupUtil.POPUP_LOADING_LEVEL_CREATOR);
		downloadRoutine = null;

		WebResponse<UCLDownloadResponse> response = request.GetResponse();
		if (response == null)
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC);
			yield break;
		}

		if (!string.IsNullOrEmpty(response.Error))
		{
			if (response.Error == "key_not_found" || response.Error == "empty_data")
			{
				PopupUtil.Show(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND);
			}
			else if (response.Error == "invalid_key")
			{
				PopupUtil.Show(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY);
			}
			else
			{
				PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC);
			}
			yield break;
		}

		UCLDownloadResponse content = response.content;
		if (content == null || string.IsNullOrEmpty(content.data))
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND);
			yield break;
		}

		if (content.uclViewData != null)
		{
			// A level made with a newer version of the game may use what this one lacks.
			if (VersionComparer.CompareVersions(Application.version, content.uclViewData.AppVersion) < 0)
			{
				PopupUtil.Show(PopupUtil.POPUP_UCL_APP_UPDATE);
				yield break;
			}

			PlayerData.selectedLocalTrackName = content.uclViewData.UclId;
			PlayerData.selectedLocalTrackRating = content.uclViewData.RatingScore;
			PlayerData.selectedLocalTrackCreatorId = content.uclViewData.CreatorId;
		}
		else
		{
			PlayerData.selectedLocalTrackName = uclId;
		}

		PlayerData.userCreatedSource = Source;
		// Kept as the last downloaded level and under its own name, which the race loads.
		Track.SaveJson(DOWNLOADED_TRACK_NAME, content.data);
		Track.SaveJson(PlayerData.selectedLocalTrackName, content.data);
		DaltavikEvents.TrackUCLDownloadEvent();

		if (levelCreatorViewController != null)
		{
			levelCreatorViewController.ContinueToRideSelect(LevelSelectionType.UserCreated);
		}
	}

	private IEnumerator RateRoutine(string uclId, bool isRatedUp)
	{
		WebRequest<UCLViewResponse> request = new WebRequest<UCLViewResponse>("ucl/rate", HttpRequestMethod.POST, new RateLevelRequest
		{
			UCLKey = uclId,
			IsRatedUp = isRatedUp
		}, true, 0);
		while (!request.IsDone())
		{
			yield return null;
		}

		rateRoutine = null;
		WebResponse<UCLViewResponse> response = request.GetResponse();
		if (response == null || !string.IsNullOrEmpty(response.Error) || response.content == null)
		{
			PopupUtil.Show(response != null && response.Error == "key_not_found" ? PopupUtil.POPUP_ERROR_LEVEL_CREATOR_NOT_FOUND : PopupUtil.POPUP_ERROR_GENERIC);
			yield break;
		}

		PlayerPrefs.SetInt(RATED_KEY_PREFIX + uclId, 1);

		for (int i = 0; i < views.Count; i++)
		{
			if (views[i].UclId == uclId)
			{
				views[i].RatingScore = response.content.RatingScore;
			}
		}

		if (enhancedScroller != null)
		{
			enhancedScroller.RefreshActiveCellViews();
		}
	}

	private void StopRequests()
	{
		if (listRequest != null)
		{
			listRequest.Abort();
			listRequest = null;
		}

		if (listRoutine != null)
		{
			StopCoroutine(listRoutine);
			listRoutine = null;
		}

		if (downloadRoutine != null)
		{
			StopCoroutine(downloadRoutine);
			downloadRoutine = null;
			PopupUtil.Close(PopupUtil.POPUP_LOADING_LEVEL_CREATOR);
		}

		SetActive(loadingObject, false);
	}

	#endregion

	#region EnhancedScroller Callbacks

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return views.Count;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return cellViewSize;
	}

	/// <summary>
	/// The scroller recycles cells, so each gets its level again.
	/// </summary>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		LCTableViewCell cellView = scroller.GetCellView(cellPrefab) as LCTableViewCell;
		cellView.SetData(this, views[dataIndex]);
		return cellView;
	}

	#endregion

	private static void SetActive(GameObject target, bool active)
	{
		if (target != null)
		{
			target.SetActive(active);
		}
	}
}
