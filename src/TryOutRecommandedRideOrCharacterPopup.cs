using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Before a level starts, offers to race it once with the ride or character recommended for it
/// (or with the one the game pushes every few races). Each locked item can be tried out once
/// (PlayerTryOutModel): an item already tried out is not offered again and the level starts as it
/// is.
/// </summary>
public class TryOutRecommandedRideOrCharacterPopup : EffectsPopup
{
	private const string RECOMMENDED_TITLE_KEY = "popup_tryout_recommended_title_txt";
	private const string FORCED_TITLE_KEY = "popup_tryout_forced_title_txt";

	[Header("Texts")]
	[SerializeField] private Text titleText;
	[SerializeField] private Text nameText;

	[Header("Images")]
	[SerializeField] private Image characterImage;
	[SerializeField] private Image rideImage;

	[Header("Misc")]
	[SerializeField] private GameObject forcedOfferBadge;

	private Action onTryOut;
	private Action onDecline;
	private string shownIdentifier;

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	/// <summary>
	/// Offers the ride. onTryOut runs when the player accepts, onDecline when the player declines
	/// (or at once, when there is nothing to try out).
	/// </summary>
	public void ShowRide(string rideIdentifier, bool isForcedOffer, Action onTryOut, Action onDecline)
	{
		DataRide ride = DataSheet.Rides.GetRideByIdentifier(rideIdentifier);
		Show(ride, rideImage, characterImage, isForcedOffer, onTryOut, onDecline);
	}

	/// <summary>
	/// Offers the character, as ShowRide does the ride.
	/// </summary>
	public void ShowCharacter(string characterIdentifier, bool isForcedOffer, Action onTryOut, Action onDecline)
	{
		DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier(characterIdentifier);
		Show(character, characterImage, rideImage, isForcedOffer, onTryOut, onDecline);
	}

	private void Show(DataSelectable selectable, Image shownImage, Image otherImage, bool isForcedOffer, Action onTryOut, Action onDecline)
	{
		if (selectable == null || PlayerData.TryOuts.DidTryOutId(selectable.identifier) || IsUnlocked(selectable))
		{
			if (onDecline != null)
			{
				onDecline();
			}
			return;
		}

		this.onTryOut = onTryOut;
		this.onDecline = onDecline;
		shownIdentifier = selectable.identifier;

		if (titleText != null)
		{
			titleText.text = TSLocalization.GetTranslation(isForcedOffer ? FORCED_TITLE_KEY : RECOMMENDED_TITLE_KEY);
		}
		if (nameText != null)
		{
			nameText.text = TSLocalization.GetTranslation(selectable.GetTranslationKey());
		}
		if (forcedOfferBadge != null)
		{
			forcedOfferBadge.SetActive(isForcedOffer);
		}

		if (otherImage != null)
		{
			otherImage.gameObject.SetActive(false);
		}
		if (shownImage != null)
		{
			shownImage.gameObject.SetActive(false);
			string identifier = selectable.identifier;
			// The sprite may arrive later; it is dropped when the popup shows another item by then.
			Singleton<ResourceLoader>.Instance.LoadSprite(selectable.GetLargeImagePath(), (sprite) =>
			{
				if (shownIdentifier != identifier)
				{
					return;
				}
				shownImage.material = selectable.shadingType.GetMaterial();
				shownImage.sprite = sprite;
				shownImage.gameObject.SetActive(true);
			});
		}

		ShowPopup();
	}

	private bool IsUnlocked(DataSelectable selectable)
	{
		if (selectable is DataRide)
		{
			return PlayerData.RideUnlocks.HasUnlocked(selectable.identifier);
		}
		return PlayerData.CharacterUnlocks.HasUnlocked(selectable.identifier);
	}

	public void OnTryOutButtonClick()
	{
		if (!IsShowing)
		{
			return;
		}

		Action tryOut = onTryOut;
		ClearCallbacks();
		Hide();
		if (tryOut != null)
		{
			tryOut();
		}
	}

	/// <summary>
	/// The decline callback hides the popup itself (and starts the level).
	/// </summary>
	public void OnNoThanksButtonClick()
	{
		if (!IsShowing)
		{
			return;
		}

		Action decline = onDecline;
		ClearCallbacks();
		if (decline != null)
		{
			decline();
		}
		else
		{
			Hide();
		}
	}

	private void ClearCallbacks()
	{
		onTryOut = null;
		onDecline = null;
	}
}
