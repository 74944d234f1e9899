/*
 * Limits free superhero powerup selections to the data-sheet setting "superhero_free_trials". Each
 * new selection raises the saved count and saves the player data at once. Merge adds the two
 * counts together.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerSuperHeroPowerupSelectionModel
{
    public PlayerSuperHeroPowerupSelectionData playerSuperHeroPowerupSelectionData = new PlayerSuperHeroPowerupSelectionData();

    public PlayerSuperHeroPowerupSelectionModel()
    {

    }

    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public int TimesSelectedSuperHeroPowerup
    {
        get
        {
            return playerSuperHeroPowerupSelectionData.timesSelectedSuperHeroPowerup;
        }
    }

    /// <summary>
    /// Compares the count strictly below the setting; with the setting at 3, a count of 2 allows
    /// selection and a count of 3 does not.
    /// </summary>
    public bool AllowSelectSuperHero()
    {
        return
            playerSuperHeroPowerupSelectionData.timesSelectedSuperHeroPowerup < DataSheet.Settings.GetInt("superhero_free_trials");
    }

    public void OnSuperHeroSelect(bool wasAlreadyEnabled)
    {
        // A selection that was already enabled doesn't use up a trial.
        if (wasAlreadyEnabled == false)
        {
            playerSuperHeroPowerupSelectionData.timesSelectedSuperHeroPowerup++;
            GameController.Instance.SavePlayerData();
        }

        return;
    }

    /// <summary>
    /// Adds the two counts rather than taking the larger; for example, 1 and 2 merge to 3.
    /// </summary>
    public static PlayerSuperHeroPowerupSelectionModel Merge(PlayerSuperHeroPowerupSelectionModel primary, PlayerSuperHeroPowerupSelectionModel secondary)
    {
        PlayerSuperHeroPowerupSelectionModel result = new PlayerSuperHeroPowerupSelectionModel();

        PlayerSuperHeroPowerupSelectionData primaryData = primary.playerSuperHeroPowerupSelectionData;
        PlayerSuperHeroPowerupSelectionData secondaryData = secondary.playerSuperHeroPowerupSelectionData;

        result.playerSuperHeroPowerupSelectionData.timesSelectedSuperHeroPowerup = primaryData.timesSelectedSuperHeroPowerup + secondaryData.timesSelectedSuperHeroPowerup;

        return result;
    }
}
