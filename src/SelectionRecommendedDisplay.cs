/*
 * Shows the thumbnail of a chosen character or ride with its override material. A thumbs-up or
 * thumbs-down mark tells whether its stats meet the recommendation for the player's selected
 * level. The image is loaded asynchronously and revealed only when the loader returns a sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionRecommendedDisplay : MonoBehaviour
{
	public void UpdateDisplay(SelectionType selectionType, LevelSelectionType levelType, string identifier, bool forced, bool disableThumbs = false)
	{
		bool meetsRecommendation = false;
		string smallImagePath = null;
		if (selectionType == SelectionType.Character)
		{
			// The recommendation is checked against the player's selected level index. For a
			// selection type other than Character or Ride, the material is left unchanged and the
			// image path stays null.
			meetsRecommendation = this.DataSheet.Characters.CheckRecommendedStats(identifier, (int)this.PlayerData.selectedLevelIndex);
			ShadingType overrideMaterialForIdentfier = this.DataSheet.Characters.GetOverrideMaterialForIdentfier(identifier);
			this.selectedImage.material = overrideMaterialForIdentfier.GetMaterial();
			DataCharacter characterByIdentifier = this.DataSheet.Characters.GetCharacterByIdentifier(identifier);
			smallImagePath = characterByIdentifier.GetSmallImagePath();
		}
		else if (selectionType == SelectionType.Ride)
		{
			meetsRecommendation = this.DataSheet.Rides.CheckRecommendedStats(identifier, (int)this.PlayerData.selectedLevelIndex);
			ShadingType overrideMaterialForIdentfier2 = this.DataSheet.Rides.GetOverrideMaterialForIdentfier(identifier);
			this.selectedImage.material = overrideMaterialForIdentfier2.GetMaterial();
			DataRide rideByIdentifier = this.DataSheet.Rides.GetRideByIdentifier(identifier);
			smallImagePath = rideByIdentifier.GetSmallImagePath();
		}
		if (disableThumbs)
		{
			this.objectThumbsUp.SetActive(false);
			this.objectThumbsDown.SetActive(false);
		}
		else
		{
			// Level types other than Normal, DailyChallenge and Endless always show thumbs up,
			// ignoring the stat check. disableThumbs hides both marks instead.
			if (levelType != LevelSelectionType.Normal && levelType != LevelSelectionType.DailyChallenge && levelType != LevelSelectionType.Endless)
			{
				this.objectThumbsUp.SetActive(true);
				this.objectThumbsDown.SetActive(false);
			}
			else
			{
				this.objectThumbsUp.SetActive(meetsRecommendation);
				this.objectThumbsDown.SetActive(!meetsRecommendation);
			}
		}
		// The image is hidden and cleared before the load, so the previous item's picture does not
		// show while the new sprite loads.
		this.selectedImage.enabled = false;
		this.selectedImage.sprite = null;
		Singleton<ResourceLoader>.Instance.LoadSprite(smallImagePath, delegate(Sprite sprite)
		{
			this.selectedImage.sprite = sprite;
			this.selectedImage.enabled = true;
		});
	}

	private ParsedDataSheet DataSheet
	{
		get
		{
			return GameController.DataSheet;
		}
	}

	private PlayerData PlayerData
	{
		get
		{
			return GameController.PlayerData;
		}
	}

	[SerializeField]
	private Image selectedImage;

	[SerializeField]
	private GameObject objectThumbsUp;

	[SerializeField]
	private GameObject objectThumbsDown;
}
