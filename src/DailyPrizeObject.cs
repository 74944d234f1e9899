/*
 * Shows one daily challenge prize slot: the reward's diamond amount as text and, for a reward
 * whose other prize type is "character" or "ride", that item's image. SetHeaderPrize is the entry
 * point. It hides both images first, and the matching one is shown only after its sprite finishes
 * loading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DailyPrizeObject
{
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    [SerializeField]
    private Text prizeText;
    [SerializeField]
    private Image prizeImageCharacter;
    [SerializeField]
    private Image prizeImageRide;
    /// <summary>
    /// Its enabled flag follows the prize character's or ride's highlight setting, and it is only
    /// changed when that record is found.
    /// </summary>
    [SerializeField]
    private PackHighlightEffect prizeHighlightEffectContainer;

    /// <summary>
    /// Populates the daily challenge prize object
    /// </summary>
    public void SetHeaderPrize(DataReward reward)
    {
        // A null reward leaves the text, images and highlight from the previous call untouched.
        if (reward == null)
        {
            return;
        }

        int diamondWinAmount = (int)reward.diamondAmount;

        // Set texts based on amount of diamonds
        if (prizeText != null)
        {
            prizeText.text = diamondWinAmount.ToString();
        }

        bool didWinCharacter = false;
        bool didWinRide = false;

        // Try getting the other prizes!
        string otherPrizeType = reward.GetOtherPrizeType();
        // Only the exact strings "character" and "ride" select an image; any other type, or null,
        // shows diamonds alone.
        if (otherPrizeType != null)
        {
            switch (otherPrizeType)
            {
                case "character":
                    didWinCharacter = true;
                    break;
                case "ride":
                    didWinRide = true;
                    break;
            }
        }

        // Add the prize graphics
        if (prizeImageCharacter)
        {
            // Hidden before every fill so a slot reused for another reward doesn't keep a stale
            // image.
            prizeImageCharacter.gameObject.SetActive(false);
            if (didWinCharacter)
            {
                DataCharacter characterData = DataSheet.Characters.GetCharacterByIdentifier((string)reward.otherPrizes);
                string prizeLargeImagePath = string.Empty;
                if (characterData != null)
                {
                    prizeLargeImagePath = characterData.GetLargeImagePath();
                    prizeHighlightEffectContainer.enabled = characterData.highlightEffect;
                }
                if (!string.IsNullOrEmpty(prizeLargeImagePath))
                {
                    // The sprite arrives in a callback. The image is shown only if a sprite came
                    // back, using the material for the character's shading type.
                    Singleton<ResourceLoader>.Instance.LoadSprite(prizeLargeImagePath, (loadedSprite) =>
                    {
                        if (loadedSprite != null)
                        {
                            prizeImageCharacter.material = characterData.shadingType.GetMaterial();
                            prizeImageCharacter.sprite = loadedSprite;
                            prizeImageCharacter.gameObject.SetActive(true);
                        }
                    });
                }
            }
        }

        // prizeImageRide
        if (prizeImageRide)
        {
            prizeImageRide.gameObject.SetActive(false);
            if (didWinRide)
            {
                DataRide rideData = DataSheet.Rides.GetRideByIdentifier((string)reward.otherPrizes);
                string prizeLargeImagePath = string.Empty;
                if (rideData != null)
                {
                    prizeLargeImagePath = rideData.GetLargeImagePath();
                    prizeHighlightEffectContainer.enabled = rideData.highlightEffect;
                }
                if (!string.IsNullOrEmpty(prizeLargeImagePath))
                {
                    Singleton<ResourceLoader>.Instance.LoadSprite(prizeLargeImagePath, (loadedSprite) =>
                    {
                        if (loadedSprite != null)
                        {
                            prizeImageRide.material = rideData.shadingType.GetMaterial();
                            prizeImageRide.sprite = loadedSprite;
                            prizeImageRide.gameObject.SetActive(true);
                        }
                    });
                }
            }
        }
    }
}
