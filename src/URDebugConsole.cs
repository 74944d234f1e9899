/*
 * Adds the player's save data to the debug console's save files. Start registers OnSave, which
 * turns DataManager.PlayerData into JSON with JsonUtility, or into placeholder text when it is
 * null.
 */
using UnityEngine;
using System.Collections;
using Opencoding.Console;
using System.Collections.Generic;
using UR.Player;

public class URDebugConsole : MonoBehaviour
{
    #region INIT
    // Use this for initialization
    void Start()
    {
        DebugConsole.SaveFileProvider += OnSave;
    }
    #endregion

    #region SAVE FILE
    /// <summary>
    /// Returns a single entry labelled as JSON.
    /// </summary>
    private IEnumerable<SaveFileData> OnSave()
    {
        string playerData = "DATAMANAGER NULL";

        if (DataManager.PlayerData != null)
        {
            playerData = JsonUtility.ToJson(DataManager.PlayerData);
        }

        return new SaveFileData[]
        {
            new SaveFileData("Player Save Data", playerData, SaveFileDataType.Json),
        };
    }
    #endregion
}
