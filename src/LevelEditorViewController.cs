using System.Collections;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor's screen. It holds the piece list (whose cells are dragged or tapped to place
/// pieces), the delete button and the editor camera, and it saves the edited track through the
/// track manager (its name becomes the player's selected local track), races it as a test (the
/// editing controls hide meanwhile and come back when the test ends), shares it on the level
/// creator server and leaves for the level creator menu.
/// </summary>
public class LevelEditorViewController : TSViewController
{
	private const string UCL_PREFIX = "UCL_";

	[Header("Editing")]
	[SerializeField]
	private Camera editorCamera;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private GameObject deleteButton;

	[Header("Testing")]
	[Tooltip("The editing controls; hidden while a test race runs.")]
	[SerializeField]
	private GameObject editingControls;
	[Tooltip("The test race's controls (its stop button); shown only while it runs.")]
	[SerializeField]
	private GameObject testingControls;

	[Header("Sharing")]
	[Tooltip("Shows the code others enter to download the shared level.")]
	[SerializeField]
	private Text shareCodeText;

	private bool wasTesting;
	private bool ignoreButtons;
	private Coroutine uploadRoutine;

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private GameController GameController { get { return Singleton<GameController>.Instance; } }

	private LevelManager LevelManager
	{
		get { return SingleSceneSingleton<LevelManager>.Exists ? SingleSceneSingleton<LevelManager>.Instance : null; }
	}

	/// <summary>
	/// The piece list's cell chosen by a tap: while one is chosen, a tap on the track places its
	/// piece. A cell whose piece has run out is let go.
	/// </summary>
	public LevelEditorTableViewCell ActiveCell { get; private set; }

	public GameObject DeleteButton
	{
		get { return deleteButton; }
	}

	public ScrollRect ScrollRect
	{
		get { return scrollRect; }
	}

	public Camera EditorCamera
	{
		get
		{
			if (editorCamera == null && SingleSceneSingleton<LevelEditorCamera>.Exists)
			{
				editorCamera = SingleSceneSingleton<LevelEditorCamera>.Instance.levelEditorCamera;
			}
			return editorCamera;
		}
	}

	/// <summary>
	/// The code of the last level shared from here (without the "UCL_" of its server id), or null.
	/// </summary>
	public string LastSharedCode { get; private set; }

	/// <summary>
	/// True while a test race of the edited track runs.
	/// </summary>
	public bool IsTesting
	{
		get { return LevelManager != null && LevelManager.IsLevelEditorTesting; }
	}

	private void Start()
	{
		if (deleteButton != null)
		{
			deleteButton.SetActive(false);
		}
		SetTestingControls(false);
	}

	private void Update()
	{
		if (ActiveCell != null && ActiveCell.Available == 0)
		{
			ActiveCell = null;
		}

		// A test race also ends by itself (a crash or the finish), so its end is watched for here.
		bool testing = IsTesting;
		if (testing != wasTesting)
		{
			wasTesting = testing;
			SetTestingControls(testing);
		}
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		ignoreButtons = false;
		UREvents.SetCurrentScreen("Level Editor");
	}

	#region Buttons

	/// <summary>
	/// A tap on a cell of the piece list chooses it; a tap on the chosen cell (or a cell whose
	/// piece has run out) lets it go. Choosing a cell lets go of the selected piece.
	/// </summary>
	public void SelectCell(LevelEditorTableViewCell cell)
	{
		if (cell == null || cell == ActiveCell || cell.Available == 0)
		{
			ActiveCell = null;
			return;
		}

		ActiveCell = cell;
		HideManipulator();
		if (deleteButton != null)
		{
			deleteButton.SetActive(false);
		}
	}

	/// <summary>
	/// Races the edited track from its start.
	/// </summary>
	public void OnTestButtonClick()
	{
		if (ignoreButtons || IsTesting || LevelManager == null || !LevelManager.IsLevelLoaded)
		{
			return;
		}

		ActiveCell = null;
		HideManipulator();
		LevelManager.StartLevelEditorTesting();
	}

	/// <summary>
	/// Ends the test race and goes back to editing.
	/// </summary>
	public void OnStopTestButtonClick()
	{
		if (!IsTesting)
		{
			return;
		}

		LevelManager.GoToLevelEditor();
	}

	public void OnSaveButtonClick()
	{
		if (ignoreButtons || IsTesting)
		{
			return;
		}

		SaveTrack();
		PopupUtil.Show(PopupUtil.POPUP_SAVED_LEVEL);
	}

	/// <summary>
	/// Shares the level after the player has confirmed the sharing warning: it is saved, then sent
	/// to the level creator server, which answers with the code others download it by.
	/// </summary>
	public void OnShareButtonClick()
	{
		if (ignoreButtons || IsTesting || uploadRoutine != null)
		{
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET);
			return;
		}

		PopupUtil.Show(PopupUtil.POPUP_SHARE_LEVEL_WARNING, ShareTrack, null);
	}

	/// <summary>
	/// Saves the level and goes back to the level creator's create screen in the menu. During a
	/// test race it ends the test instead.
	/// </summary>
	public void OnBackButtonClick()
	{
		if (ignoreButtons)
		{
			return;
		}

		if (IsTesting)
		{
			LevelManager.GoToLevelEditor();
			return;
		}

		ignoreButtons = true;
		SaveTrack();
		PlayerData.navigateToToken = NavigateToType.LevelCreator_Create;
		PlayerData.navigateToTokenTwo = NavigateToType.None;
		GameController.LoadMainMenuScene(false, true, true);
	}

	public override void Back()
	{
		OnBackButtonClick();
	}

	#endregion

	#region Saving

	/// <summary>
	/// Saves the edited track through the track manager, under the name it was opened by (a new
	/// level, opened from the template, gets a new local name there), and makes that name the
	/// player's selected local track. Returns the name.
	/// </summary>
	public string SaveTrack()
	{
		TrackManager trackManager = SingleSceneSingleton<TrackManager>.Instance;
		trackManager.Save();
		string trackName = trackManager.GetTrackName(0);
		if (PlayerData.selectedLocalTrackName != trackName)
		{
			PlayerData.selectedLocalTrackName = trackName;
			GameController.SavePlayerData();
		}

		if (GameController.debugMessagesActive)
		{
			Debug.Log("Level editor: saved track " + trackName);
		}
		return trackName;
	}

	#endregion

	#region Sharing

	private void ShareTrack()
	{
		if (uploadRoutine != null)
		{
			return;
		}

		string trackName = SaveTrack();
		string levelData = Track.LoadJson(trackName, TrackFileLocation.LocalFolder);
		if (string.IsNullOrEmpty(levelData))
		{
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC);
			return;
		}

		uploadRoutine = StartCoroutine(UploadRoutine(levelData));
	}

	private IEnumerator UploadRoutine(string levelData)
	{
		UploadLevelRequest requestData = new UploadLevelRequest
		{
			LevelData = levelData,
			CreatorId = PlayerData.DaltavikUserId,
			AppVersion = Application.version
		};

		WebRequest<UCLViewResponse> request = new WebRequest<UCLViewResponse>("ucl/upload", HttpRequestMethod.POST, requestData, true);
		while (!request.IsDone())
		{
			yield return null;
		}

		uploadRoutine = null;
		WebResponse<UCLViewResponse> response = request.GetResponse();
		if (response == null || !string.IsNullOrEmpty(response.Error) || response.content == null || string.IsNullOrEmpty(response.content.UclId))
		{
			Debug.LogWarning("Level editor: sharing failed " + (response == null ? "(no response)" : response.Error));
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC);
			yield break;
		}

		string uclId = response.content.UclId;
		LastSharedCode = uclId.StartsWith(UCL_PREFIX) ? uclId.Substring(UCL_PREFIX.Length) : uclId;
		if (shareCodeText != null)
		{
			shareCodeText.text = LastSharedCode;
		}

		if (GameController.debugMessagesActive)
		{
			Debug.Log("Level editor: shared as " + uclId);
		}
	}

	#endregion

	private void SetTestingControls(bool testing)
	{
		if (editingControls != null)
		{
			editingControls.SetActive(!testing);
		}

		if (testingControls != null)
		{
			testingControls.SetActive(testing);
		}

		if (testing && deleteButton != null)
		{
			deleteButton.SetActive(false);
		}
	}

	private static void HideManipulator()
	{
		if (SingleSceneSingleton<Manipulator>.Exists)
		{
			SingleSceneSingleton<Manipulator>.Instance.Hide();
		}
		else
		{
			Piece.Selected = null;
		}
	}
}
