using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen before a race where powerups (shield, coin doubler, super hero) are taken for the
/// level, one PowerupContainer each. Going on starts the race.
/// </summary>
public class PowerupViewController : TSViewController
{
	[SerializeField]
	private Button continueButton;

	private bool isClosing;

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		isClosing = false;
		if (continueButton != null)
		{
			continueButton.interactable = true;
		}
	}

	/// <summary>
	/// Closes the screen and starts the race with the powerups taken.
	/// </summary>
	public void OnContinueButtonClick()
	{
		if (isClosing || (NavigationController != null && NavigationController.IsInTransition))
		{
			return;
		}

		isClosing = true;
		if (continueButton != null)
		{
			continueButton.interactable = false;
		}

		if (NavigationController != null)
		{
			NavigationController.PopViewController(true);
		}

		if (SingleSceneSingleton<LevelManager>.Exists)
		{
			SingleSceneSingleton<LevelManager>.Instance.StartRace();
		}
	}

	public override void Back()
	{
		OnContinueButtonClick();
	}
}
