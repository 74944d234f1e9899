/*
 * Shows the thumbnail of the non-currency prize for first place in the player's highest unlocked
 * daily challenge league, as either a character image or a ride image. It refreshes on enable and
 * on every player level update, since the highest unlocked league is chosen from the player level.
 * Both images are hidden first, and only the matching one is shown once its sprite finishes
 * loading.
 */
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengePrizeShowController : MonoBehaviour
{
	[SerializeField] private Image characterImage;
	[SerializeField] private Image rideImage;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	private void Start()
	{
		// Subscribed in Start and removed in OnDestroy, so level updates still refresh the images
		// while the object is disabled.
		PlayerExperienceModel.onUserLevelDataUpdated += OnPlayerLevelUpdate;
	}

	private void OnPlayerLevelUpdate(int playerLevel, float nextLevelProgress)
	{
        UpdateImages();
	}

	private void OnDestroy()
	{
		PlayerExperienceModel.onUserLevelDataUpdated -= OnPlayerLevelUpdate;
	}

	private void OnEnable()
	{
		UpdateImages();
	}

	private void UpdateImages()
	{
        // Returns before touching the images while the data sheet is not loaded, leaving them as
        // they were.
        if (DataSheet == null) { return; }

		var league = DailyChallengeModel.GetHighestUnlockedLeague();
        
		DataReward dailyChallengeReward = DataSheet.DailyChallengeRewards.GetRewardByRankAndLeague(1, league);
		// Hiding both before the checks means a missing reward, or one without an other prize,
		// leaves neither image shown.
		rideImage.gameObject.SetActive(false);
		characterImage.gameObject.SetActive(false);
		if (dailyChallengeReward == null) { return; }
		if (!dailyChallengeReward.HasOtherPrize()) { return; }

	    string otherPrizeString = dailyChallengeReward.otherPrizes;

	    // otherPrizes is treated as a single identifier; it is tested as a character id first,
	    // then as a ride id.
	    if (IdentifierUtil.IsCharacterId(otherPrizeString))
	    {
	        string thumbFilepath = DataSheet.Characters.GetSmallImagePath(otherPrizeString);

	        // The sprite arrives in a callback; the null check guards against the image having
	        // been destroyed by then, and a null sprite keeps it hidden.
	        Singleton<ResourceLoader>.Instance.LoadSprite(thumbFilepath, (Sprite sprite) =>
	        {
	            if (characterImage != null)
	            {
                    // The identifier's override material is applied together with the sprite.
                    var material = DataSheet.Characters.GetOverrideMaterialForIdentfier(otherPrizeString);
                    characterImage.material = material.GetMaterial();

	                characterImage.sprite = sprite;
	                characterImage.gameObject.SetActive(sprite != null);
	            }
	        });
	    }
	    else if (IdentifierUtil.IsRideId(otherPrizeString))
	    {
	        string thumbFilepath = DataSheet.Rides.GetSmallImagePath(otherPrizeString);

	        Singleton<ResourceLoader>.Instance.LoadSprite(thumbFilepath, (Sprite sprite) =>
	        {
	            if (rideImage != null)
	            {
                    var material = DataSheet.Rides.GetOverrideMaterialForIdentfier(otherPrizeString);
                    rideImage.material = material.GetMaterial();
                    
                    rideImage.sprite = sprite;
                    rideImage.gameObject.SetActive(sprite != null);
                }
            });
        }
	}
}
