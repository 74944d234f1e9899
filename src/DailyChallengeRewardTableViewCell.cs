/*
 * Scroller cell that renders one daily challenge reward row: an alternating background color, a
 * rank label, and up to four prize slots for diamonds, gold, XP and a character or ride prize.
 * SetData derives everything from the row index and a DailyChallengeRewardCellData, and each
 * referenced part is skipped when unassigned. Colors come from IPSpecificColor, which picks a
 * value by Constants.GAME_TYPE.
 */
using System;
using TSGUI;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class DailyChallengeRewardTableViewCell : EnhancedScrollerCellView
{
    // Background
    [Header("Background Images & Colors.")]
    [SerializeField] private Image backgroundImage;
	[SerializeField] private IPSpecificColor evenBackgroundColor;
	[SerializeField] private IPSpecificColor oddBackgroundColor;

    // Rank
    [Header("Rank")]
    [SerializeField] private Text rankText;

	// Prizes
	[Header("Prizes")]
	[SerializeField] private PrizeContainer diamondPrize;
	[SerializeField] private PrizeContainer goldPrize;
	[SerializeField] private PrizeContainer xpPrize;
	[SerializeField] private PrizeContainer otherPrize;

	/// <summary>
	/// Groups a prize slot's root object, icon and value label; the root is toggled to show or hide
	/// the whole slot.
	/// </summary>
	[Serializable]
	public class PrizeContainer
	{
		public GameObject ParentObject;
		public Image MainImage;
		public Text ValueText;
	}

	[Serializable]
	public class IPSpecificColor
	{
		public Color original;
		public Color usa;
		public Color thrillrush;
		public Color Color
		{
			get
			{
				switch(Constants.GAME_TYPE)
				{
					case GameType.Original:
						return original;
					case GameType.USA:
						return usa;
					case GameType.ThrillRush:
						return thrillrush;
					default:
						throw new Exception("Invalid Game Type");
				}
			}
		}
	}

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    internal void SetData(int index, DailyChallengeRewardCellData dailyChallengeRewardCellData)
	{
		// Rows alternate: indexes 0, 2 and 4 use the even color, 1, 3 and 5 the odd one.
		bool isEven = index % 2 == 0;

		// Both -1 and 0 count as no prize, so either hides the slot.
		bool hasDiamondAmount = dailyChallengeRewardCellData.DiamondAmount != -1 && dailyChallengeRewardCellData.DiamondAmount != 0;
		bool hasGoldAmount = dailyChallengeRewardCellData.GoldAmount != -1 && dailyChallengeRewardCellData.GoldAmount != 0;
		bool hasXPAmount = dailyChallengeRewardCellData.XPAmount != -1 && dailyChallengeRewardCellData.XPAmount != 0;

		// A null or empty identifier hides the other prize slot.
		bool hasOtherPrize = !string.IsNullOrEmpty(dailyChallengeRewardCellData.Other);

		// Background
		if (backgroundImage != null)
		{
			if (isEven)
			{
				backgroundImage.color = evenBackgroundColor.Color;
			}
			else
			{
				backgroundImage.color = oddBackgroundColor.Color;
			}
		}

		// Rank
		if (rankText != null)
		{
			var min = dailyChallengeRewardCellData.MinimumRank;
			var max = dailyChallengeRewardCellData.MaximumRank;

			// Examples: min 11 with max -1 gives "11 +", min 1 with max 1 gives "1", min 4 with
			// max 10 gives "4 - 10".
			if (max == -1)
			{
				rankText.text = min + " +";
			}
            else if (min == max)
			{
				rankText.text = min.ToString();
			}
			else
			{
				rankText.text = min + " - " + max;
			}
			
        }

		// Diamond Prize
		if (diamondPrize != null)
		{
			diamondPrize.ParentObject.SetActive(hasDiamondAmount);

			// Value text is written only when the slot is shown, so a hidden slot keeps whatever
			// text it had.
			if (hasDiamondAmount)
			{
				diamondPrize.ValueText.text = dailyChallengeRewardCellData.DiamondAmount.ToString();
			}
        }

		// Gold Prize
		if (goldPrize != null)
		{
			goldPrize.ParentObject.SetActive(hasGoldAmount);

			if (hasGoldAmount)
			{
				goldPrize.ValueText.text = dailyChallengeRewardCellData.GoldAmount.ToString();
			}
        }

		// XP Prize
		if (xpPrize != null)
		{
			xpPrize.ParentObject.SetActive(hasXPAmount);

			if (hasXPAmount)
			{
				xpPrize.ValueText.text = dailyChallengeRewardCellData.XPAmount.ToString();
			}
        }

		// Other Prize
		if (otherPrize != null)
		{
			otherPrize.ParentObject.SetActive(hasOtherPrize);

			if (hasOtherPrize)
			{
                string otherPrizeString = dailyChallengeRewardCellData.Other;

				// Starts null so an identifier that is neither a character nor a ride, or has no
				// thumbnail path, clears the image.
				Sprite sprite = null;

                if (IdentifierUtil.IsCharacterId(otherPrizeString))
                {
                    // Sprites here load synchronously from IP-specific resources, unlike the
                    // callback loading in the prize show controller.
                    var character = DataSheet.Characters.GetCharacterByIdentifier(otherPrizeString);
                    string thumbFilepath = character.GetSmallImagePath();
                    
                    sprite = !string.IsNullOrEmpty(thumbFilepath) ? URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, thumbFilepath) : null;
                }
                else if (IdentifierUtil.IsRideId(otherPrizeString))
                {
                    var ride = DataSheet.Rides.GetRideByIdentifier(otherPrizeString);
                    string thumbFilepath = ride.GetSmallImagePath();

                    sprite = !string.IsNullOrEmpty(thumbFilepath) ? URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, thumbFilepath) : null;
                }
				
                otherPrize.MainImage.sprite = sprite;
			}
        }
	}
}
