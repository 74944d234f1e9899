using System.Collections;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map's gate popup: a part of the map opens only at a player level, and this tells the
/// player the level needed and the level reached. It is shown over the map by WorldController (not
/// pushed on a navigation stack) and closes itself.
/// </summary>
public class LevelGateViewController : TSViewController
{
	[SerializeField]
	private Text playerLevelText;
	[SerializeField]
	private Text requiredLevelText;

	private Coroutine showRoutine;

	/// <summary>
	/// The player level shown by the last opening.
	/// </summary>
	public int PlayerLevel { get; private set; }

	/// <summary>
	/// The player level the gate needs, as shown by the last opening.
	/// </summary>
	public int RequiredLevel { get; private set; }

	/// <summary>
	/// Fills in both levels and plays the popup in. IsShowing holds from here until it has closed.
	/// </summary>
	public Coroutine StartTransitionIn(int playerLevel, int requiredLevel)
	{
		PlayerLevel = playerLevel;
		RequiredLevel = requiredLevel;

		if (playerLevelText != null)
		{
			playerLevelText.text = playerLevel.ToString();
		}

		if (requiredLevelText != null)
		{
			requiredLevelText.text = requiredLevel.ToString();
		}

		if (showRoutine != null)
		{
			StopCoroutine(showRoutine);
			showRoutine = null;
		}

		gameObject.SetActive(true);
		IsShowing = true;
		ViewWillAppear(true);
		showRoutine = StartCoroutine(ShowRoutine());
		return showRoutine;
	}

	private IEnumerator ShowRoutine()
	{
		Coroutine transition = StartTransitionIn(true);
		if (transition != null)
		{
			yield return transition;
		}

		showRoutine = null;
		ViewDidAppear(true);
	}

	/// <summary>
	/// Closes the popup (its close button); a popup not showing stays closed.
	/// </summary>
	public void Close()
	{
		if (!IsShowing)
		{
			return;
		}

		if (showRoutine != null)
		{
			StopCoroutine(showRoutine);
			showRoutine = null;
		}

		ViewWillDisappear(true);
		showRoutine = StartCoroutine(HideRoutine());
	}

	private IEnumerator HideRoutine()
	{
		Coroutine transition = StartTransitionOut(true);
		if (transition != null)
		{
			yield return transition;
		}

		showRoutine = null;
		IsShowing = false;
		ViewDidDisappear(true);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The back key closes the popup.
	/// </summary>
	public override void Back()
	{
		Close();
	}
}
