/*
 * Holds the main selected skin identifier, which may name a character or a ride from the data
 * sheet. Selecting one also selects the paired ride or character in the player's other skin
 * selection models. Merge keeps primary's selection.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerSkinSelectionModel
{
    public PlayerSkinSelection mainSelectedSkin = new PlayerSkinSelection();

    public PlayerSkinSelectionModel()
    {

    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    /// <summary>
    /// Any identifier that is not a character, such as a ride, falls back to Male.
    /// </summary>
    public Sex GetSelectedSex()
    {
        string skinSelected = (string)mainSelectedSkin.identifier;
        DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier(skinSelected);
        
        if (character == null)
        {
            // Rider has no sex by default! So Male is safe here
            return Sex.Male;
        }

        return character.sex;
    }

    public void SelectSkin(string identifier)
    {
        // Reselecting the current skin returns at once, so the paired selection below is not
        // triggered again.
        if (mainSelectedSkin != null && mainSelectedSkin.identifier == identifier)
        {
            return;
        }

        DataCharacter character = DataSheet.Characters.GetCharacterByIdentifier(identifier);
        // Assigns a new selection object, so an object shared earlier, for example through Merge,
        // is left unchanged.
        mainSelectedSkin = new PlayerSkinSelection() { identifier = identifier };

        // A character selects its fixed ride; otherwise the identifier is tried as a ride, which
        // selects its fixed character.
        if (character != null)
        {
            // Select the fixed ride
            if (string.IsNullOrEmpty(character.fixedRide) == false)
            {
                PlayerData.RideSkinSelections.SelectSkin(character.fixedRide);
            }
        }
        else
        {
            DataRide ride = DataSheet.Rides.GetRideByIdentifier(identifier);
            if (ride != null && string.IsNullOrEmpty(ride.fixedCharacter) == false)
            {
                PlayerData.CharacterSkinSelections.SelectSkin(ride.fixedCharacter);
            }
        }
    }

    public string GetSelectedIdentifier()
    {
        return mainSelectedSkin == null ? string.Empty : mainSelectedSkin.identifier.ToString();
    }

    public bool HasSelectedIdentifier(string identifier)
    {
        return GetSelectedIdentifier().Equals(identifier);
    }

    /// <summary>
    /// Secondary is ignored, and the result shares primary's selection object.
    /// </summary>
    public static PlayerSkinSelectionModel Merge(PlayerSkinSelectionModel primary, PlayerSkinSelectionModel secondary)
    {
        PlayerSkinSelectionModel result = new PlayerSkinSelectionModel();
        result.mainSelectedSkin = primary.mainSelectedSkin;
        return result;
    }
}
