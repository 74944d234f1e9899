/*
 * Shows an unlock-level badge on a shop cell for a character or ride. SetValues looks up the
 * item's gold unlock level and whether the player owns it, then shows the level only when the item
 * is not owned and its level is above zero and above the player's level. Pack-exclusive cells skip
 * the lookup, so their badge stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellLockIcons : MonoBehaviour {

	private PlayerData PlayerData { get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

	[SerializeField]
	private Text textUnlockLevel;

    [SerializeField]
	private GameObject objectLevelContainer;

    public void SetValues(IdentifierType type, string identifier, bool isPackExclusiveCell)
    {
		int unlockLevel = 0;
		bool isUnlocked = false;

		//unlock level is -1 when pack exclusive, so they ignore everything
		if (!isPackExclusiveCell)
		{
			// Other identifier types and identifiers not found in the data sheet leave the level
			// at 0, which hides the badge.
			switch (type)
			{
				case IdentifierType.Character:
				{
					DataCharacter characterData = DataSheet.Characters.GetCharacterByIdentifier(identifier);
					if (characterData != null)
					{
						unlockLevel = characterData.goldUnlockLevel;
						isUnlocked = PlayerData.CharacterUnlocks.GetCharacterById(identifier) != null;
					}
					break;
				}
				case IdentifierType.Ride:
				{
					DataRide rideData = DataSheet.Rides.GetRideByIdentifier(identifier);
					if (rideData != null)
					{
						unlockLevel = rideData.goldUnlockLevel;
						isUnlocked = PlayerData.RideUnlocks.GetRideById(identifier) != null;
					}
					break;
				}
			}
		}


        // Example: unlock level 10 shows "10" for a player at level 7 and is hidden once the
        // player reaches level 10.
        if (isUnlocked)
        {
            objectLevelContainer.SetActive(false);
        }
        else if (unlockLevel > 0 && unlockLevel > PlayerData.Experience.PlayerLevel)
        {
            objectLevelContainer.SetActive(true);
            textUnlockLevel.text = unlockLevel.ToString();
        }
        else
        {
            objectLevelContainer.SetActive(false);
        }
    }
}
