using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race screen: game time, distance, score and coins of the run, the on-screen drive, lean
/// and powerup buttons, and the pause menu (resume, restart, quit to the main menu).
/// </summary>
public class GameHUDViewController : TSViewController
{
	[Header("Texts")]
	[SerializeField]
	private Text timeText;
	[SerializeField]
	private Text distanceText;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Text coinsText;

	[Header("Views")]
	[SerializeField]
	private TSViewController pauseViewController;

	private float shownTime = -1f;
	private int shownDistance = int.MinValue;
	private int shownScore = int.MinValue;
	private int shownCoins = int.MinValue;

	private LevelManager LevelManager
	{
		get { return SingleSceneSingleton<LevelManager>.Exists ? SingleSceneSingleton<LevelManager>.Instance : null; }
	}

	private InputController Controls
	{
		get { return Singleton<InputController>.Instance; }
	}

	/// <summary>
	/// The race steers by tilting the device when the player chose it in the settings, else by the
	/// lean buttons only.
	/// </summary>
	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		Controls.SetTilt(GameController.PlayerData != null && GameController.PlayerData.activeControlType == PlayerControlType.Tilt);
	}

	private void Update()
	{
		LevelManager levelManager = LevelManager;
		if (levelManager == null)
		{
			return;
		}

		// Texts are only rewritten when what they show has changed.
		float time = Mathf.Floor(levelManager.GameTime * 100f) / 100f;
		if (timeText != null && time != shownTime)
		{
			shownTime = time;
			timeText.text = TimeToStringUtil.SecondsToStringMMSSZZ(time);
		}

		int distance = Mathf.Max(0, Mathf.RoundToInt(levelManager.FurthestDistance));
		if (distanceText != null && distance != shownDistance)
		{
			shownDistance = distance;
			distanceText.text = distance + "m";
		}

		int score = levelManager.CurrentTrialScore + levelManager.scoreManager.DelayedTrialScore;
		if (scoreText != null && score != shownScore)
		{
			shownScore = score;
			scoreText.text = score.ToString();
		}

		if (coinsText != null && levelManager.CoinsCollected != shownCoins)
		{
			shownCoins = levelManager.CoinsCollected;
			coinsText.text = shownCoins.ToString();
		}
	}

	#region Control buttons

	public void OnForwardPressed(bool pressed)
	{
		Controls.menuMoveForward = pressed;
	}

	public void OnBackwardPressed(bool pressed)
	{
		Controls.menuMoveBackward = pressed;
	}

	public void OnRotateLeftPressed(bool pressed)
	{
		Controls.menuRotateLeft = pressed;
	}

	public void OnRotateRightPressed(bool pressed)
	{
		Controls.menuRotateRight = pressed;
	}

	public void OnPowerupPressed()
	{
		Controls.menuPowerupUsed = true;
	}

	#endregion

	#region Pause menu

	/// <summary>
	/// Stops the game and shows the pause menu; ignored once the run is over.
	/// </summary>
	public void OnPauseButtonClick()
	{
		LevelManager levelManager = LevelManager;
		if (GameController.IsPaused || levelManager == null || levelManager.GameState != GameState.Playing)
		{
			return;
		}

		Controls.ResetMenuInput(true);
		GameController.PauseGame();

		if (pauseViewController != null && NavigationController != null && !NavigationController.IsInTransition)
		{
			NavigationController.PushViewController(pauseViewController, true);
		}
	}

	public void OnResumeButtonClick()
	{
		if (!GameController.IsPaused)
		{
			return;
		}

		GameController.ResumeGame();
		ClosePauseMenu();
	}

	/// <summary>
	/// Starts the level over from its beginning.
	/// </summary>
	public void OnRestartButtonClick()
	{
		LevelManager levelManager = LevelManager;
		if (levelManager == null)
		{
			return;
		}

		GameController.ResumeGame();
		ClosePauseMenu();
		levelManager.SetCheckPoint(null, new Vector3(), new Quaternion());
		levelManager.ResetGame(true, false, false);
	}

	/// <summary>
	/// Leaves the race for the main menu with the player's own character and ride.
	/// </summary>
	public void OnQuitButtonClick()
	{
		if (LevelManager != null)
		{
			LevelManager.RestoreCharacterAndRide();
		}
		Singleton<GameController>.Instance.NavigateToMainMenuFromGame();
	}

	public override void Back()
	{
		if (GameController.IsPaused)
		{
			OnResumeButtonClick();
		}
		else
		{
			OnPauseButtonClick();
		}
	}

	private void ClosePauseMenu()
	{
		if (pauseViewController != null && NavigationController != null && NavigationController.TopViewController == pauseViewController)
		{
			NavigationController.PopViewController(true);
		}
	}

	#endregion
}
