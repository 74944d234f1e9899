/*
 * Renders one leaderboard row inside an EnhancedScroller. SetData stores the row index, its data
 * and the owning handler, then UpdateValues fills in the row. That covers the level badge, the
 * name, the score, the rank, the rank-change arrow, the background, and the character and ride
 * images. The scroller recycles cell views, so each SetData call rewrites the visuals from the new
 * data. The ghost download button sends the stored data back through the owner, which raises the
 * handler's public callback.
 */
using System;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using URUnityShaders;

public class DailyChallengeTableViewCell : EnhancedScrollerCellView 
{
	[Header("Sprite References")]
	[SerializeField]
	private Sprite backgroundGoldSprite;
	[SerializeField]
	private Sprite backgroundSilverSprite;
	[SerializeField]
	private Sprite backgroundBronzeSprite;
	[Space]
	[SerializeField]
	private Sprite levelBackgroundGoldSprite;
	[SerializeField]
	private Sprite levelBackgroundSilverSprite;
	[SerializeField]
	private Sprite levelBackgroundBronzeSprite;

    [SerializeField]
    private Sprite levelBackgroundVIPSprite;

    [Header("Background Images.")]
	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private Color evenBackgroundColor = Color.white;
	[SerializeField]
	private Color oddBackgroundColor = Color.white;
	[SerializeField]
	private Color playerBackgroundColor = Color.white;

	[Header("(Parent) Game Objects")]
	[SerializeField]
	private GameObject playerLevelParentObj;
	
	[Header("Images.")]
	[SerializeField]
	private Image characterImage;
	[SerializeField]
	private Image rideImage;
	[SerializeField]
	private Image levelBackgroundImage;


	[Header("Text labels.")]
	[SerializeField]
	private Text playerlevel;
	[SerializeField]
	private Text playername;
	[FormerlySerializedAs("distance")]
	[SerializeField]
	private Text score;
	[SerializeField]
	private Text rank;
	[SerializeField]
	private Text deltaRankText;

	[Header("Rank Indicator")]
	[SerializeField]
	private Image updownRankImage;
	[SerializeField]
	private Sprite normalRankSprite;
	[SerializeField]
	private Sprite positiveRankSprite;
	[SerializeField]
	private Sprite negativeRankSprite;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	private DailyChallengeCellData cachedData;
	private DailyChallengeTableViewHandler owner;

	/// <summary>
	/// This is the row's data index; the handler passes -1 for the pinned player cell outside the
	/// list.
	/// </summary>
	private int index;

	public void SetData(int index, DailyChallengeCellData cachedData, DailyChallengeTableViewHandler owner)
    {
		this.index = index;
		this.cachedData = cachedData;
		this.owner = owner;

        UpdateValues();
	}

	private void UpdateValues()
	{
        if (cachedData == null)
        {
			return;
		}
		// A level of 0 hides the whole level badge, and playerlevel is left untouched in that
		// case.
		if (cachedData.PlayerLevel == 0 && playerLevelParentObj != null)
        {
			playerLevelParentObj.SetActive(false);
		}
		else if(playerLevelParentObj != null)
		{
			playerLevelParentObj.SetActive(true);
			if (levelBackgroundImage != null)
			{
				// The VIP badge appears only on iOS builds. Otherwise the badge follows the league
				// returned by GetHighestUnlockedLeague, which takes no row data, so every row
				// shows the same colour. For any other league value the sprite is left as it was.
				if (cachedData.IsVIP && Constants.OPERATING_TYPE == OperatingType.IOS)
				{
					levelBackgroundImage.sprite = levelBackgroundVIPSprite;
				}
				else
				{
                    DailyChallengeLeague league = DailyChallengeModel.GetHighestUnlockedLeague();
                    switch (league)
                    {
                        case DailyChallengeLeague.Gold:
                            levelBackgroundImage.sprite = levelBackgroundGoldSprite;
                            break;
                        case DailyChallengeLeague.Silver:
                            levelBackgroundImage.sprite = levelBackgroundSilverSprite;                               
                            break;
                        case DailyChallengeLeague.Bronze:
                            levelBackgroundImage.sprite = levelBackgroundBronzeSprite;
                            break;
                    }
                }
			}
			playerlevel.text = cachedData.PlayerLevel.ToString();
        }

		if (!string.IsNullOrEmpty(cachedData.Name))
        {
			string returnValue = cachedData.Name;
			// Every occurrence of "Guest" in the name is replaced by 玩家. An empty or null name
			// leaves the label unchanged.
			if (cachedData.Name.Contains("Guest"))
            {
				returnValue = cachedData.Name.Replace("Guest", "玩家");
			}
			playername.text  = returnValue;
		}

		// USA builds show the raw score. Other builds round it and add "m", so 123.6 displays as
		// "124m".
		if(Constants.GAME_TYPE == GameType.USA)
			score.text = cachedData.Score.ToString();
        else
            score.text = Mathf.Round(cachedData.Score) + "m";

		rank.text = cachedData.Rank.ToString();

		int prevRank = cachedData.PreviousRank;
		// A negative delta means the player moved up. Rank 3 after 7 gives -4, shown with the
		// positive sprite and "4". Rank 7 after 3 gives 4, shown with the negative sprite and "4".
		int deltaRank = cachedData.Rank - prevRank;
		if (deltaRank == 0)
        {
			deltaRankText.gameObject.SetActive(false);
			updownRankImage.sprite = normalRankSprite;
		}
		else
        {
			if (deltaRank < 0)
            {
				updownRankImage.sprite = positiveRankSprite;
				deltaRankText.text = Mathf.Abs(deltaRank).ToString();
			}
			else
            {
				updownRankImage.sprite = negativeRankSprite;
				deltaRankText.text = deltaRank.ToString();
			}
			deltaRankText.gameObject.SetActive(true);
		}

        // The test is true for odd indices, so index 1 gets evenBackgroundColor and index 0 gets
        // oddBackgroundColor. The pinned cell's -1 also gives true, since -1 % 2 is -1.
        bool isEvenNumber = (index % 2) != 0;
		
		// The colour is reset to white first, so a top-three sprite is not tinted by a colour left
		// over from a previous use of this view.
		backgroundImage.color = Color.white;
        // The user's own row takes precedence over the gold, silver and bronze sprites. Each medal
        // sprite is used only when it is assigned.
        if (cachedData.IsUser)
        {
			backgroundImage.sprite = null;
			backgroundImage.color = playerBackgroundColor;
		}
		else if(cachedData.Rank == 1 && backgroundGoldSprite != null)
        {
			backgroundImage.sprite = backgroundGoldSprite;
		}
		else if (cachedData.Rank == 2 && backgroundSilverSprite != null)
		{
			backgroundImage.sprite = backgroundSilverSprite;
		}
		else if (cachedData.Rank == 3 && backgroundBronzeSprite != null)
		{
			backgroundImage.sprite = backgroundBronzeSprite;
		}
		else
        {
			backgroundImage.sprite = null;
			if (isEvenNumber)
            {
				backgroundImage.color = evenBackgroundColor;
			}
			else
            {
				backgroundImage.color = oddBackgroundColor;
			}
        }

		// Set Character image
		if (!string.IsNullOrEmpty(cachedData.characterIdentifier))
        {
			DataCharacter characterData = null;
			// Only an exception from the lookup triggers the fallback identifier from Settings.
			try
            {
				characterData = DataSheet.Characters.GetCharacterByIdentifier(cachedData.characterIdentifier);
			}
			catch (Exception)
            {
				if (characterData == null)
                {
					if (GameController.debugMessagesActive)
                    {
						Debug.Log("Couln't find character with identifer, using fallback identifier");
					}
					characterData = DataSheet.Characters.GetCharacterByIdentifier(DataSheet.Settings.Get("fallback_character_identifier"));
				}
			}

			string imagePath = characterData.GetSmallImagePath();
			Sprite sprite = URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, imagePath);
			// If the sprite does not load, the image keeps whatever it showed before.
			if (sprite != null)
            {
				characterImage.material = characterData.shadingType.GetMaterial();
				characterImage.sprite = sprite;
            }
        }

		// Set Ride Image.
		if (!string.IsNullOrEmpty(cachedData.RideIdentifier))
        {
			DataRide rideData = null;
			try
            {
				rideData = DataSheet.Rides.GetRideByIdentifier(cachedData.RideIdentifier);
			}
			catch (Exception)
            {
				if (rideData == null)
				{
					if (GameController.debugMessagesActive)
					{
						Debug.Log("Couln't find ride with identifer, using fallback identifier");
					}
					rideData = DataSheet.Rides.GetRideByIdentifier(DataSheet.Settings.Get("fallback_ride_identifier"));
				}
			}
			// The ride step is last, so this early return skips only the ride image.
			if (rideData == null)
            {
				return;
			}
			// A ride with a character icon override hides the separate ride image.
			if (!string.IsNullOrEmpty(rideData.characterIconOverride))
            {
				rideImage.gameObject.SetActive(false);
			}
			else
            {
				string imagePath = rideData.GetSmallImagePath();
				Sprite sprite = URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, imagePath);
				if (sprite != null)
				{
					rideImage.material = rideData.shadingType.GetMaterial();
					rideImage.sprite = sprite;
					// The image is re-enabled here because an earlier row may have hidden it.
					rideImage.gameObject.SetActive(true);
				}
            }
        }
    }

	public void OnClickedDownloadGhostDataButton()
	{
		if (cachedData == null)
        {
			return;
        }
		// owner is the handler from the most recent SetData call.
		owner.OnClickedDownloadGhostDataButton(cachedData);
	}
}
