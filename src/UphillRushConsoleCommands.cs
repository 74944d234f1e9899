/*
 * Debug console commands for this game. Enabling the component registers its CommandHandler
 * methods with the console, and disabling it unregisters them. Commands that change the player's
 * data first check through HasPlayerData that the player data and data sheet are loaded, and the
 * quest commands save afterwards.
 */
using UnityEngine;
using Opencoding.Console;
using Opencoding.CommandHandlerSystem;
using UR.Player;
using UnityEngine.SceneManagement;

public class UphillRushConsoleCommands : MonoBehaviour
{
    static int starCountCheatValue = 0;
    /// <summary>
    /// Without a DebugConsole instance, reads return 0 and writes are ignored. For example, after 5
    /// is set while the console exists, reads give 0 once it is gone and 5 again when it returns.
    /// </summary>
    public static int StarCountCheatValue
    {
        get
        {
            if(DebugConsole.Instance == null)
            {
                return 0;
            }
            else
            {
                return starCountCheatValue;
            }
        }
        set
        {
            if(DebugConsole.Instance == null)
            {
                return;
            }
            else
            {
                starCountCheatValue = value;
            }
        }
    }

    enum ShaderQualitySetting { LOW, HIGH }

    public static CheatStatus CHEAT_ADS_STATE;
    public static CheatStatus CHEAT_SHOW_SCORE;

    #region Commands

    /// <summary>
    /// Registering and unregistering in pairs keeps the handlers from staying registered while the
    /// component is disabled.
    /// </summary>
    void OnEnable()
    {
        CommandHandlers.RegisterCommandHandlers(this);
    }

    void OnDisable()
    {
        CommandHandlers.UnregisterCommandHandlers(this);
    }

    /// <summary>
    /// Commands that change the player data need it loaded; otherwise they report it and do nothing.
    /// </summary>
    static bool HasPlayerData()
    {
        if (GameController.PlayerData == null || GameController.DataSheet == null)
        {
            Debug.LogError("No player data loaded");
            return false;
        }
        return true;
    }

    [CommandHandler(Description = "Adds gold; a negative amount takes gold when there is enough")]
    void AddGold(int amount)
    {
        // The && means AddGold runs only when data is loaded. A false result is logged with the
        // amount negated, so -50 logs "Not enough gold to take 50".
        if (HasPlayerData() && !GameController.PlayerData.Currencies.AddGold(amount, DaltavikWalletUtil.Reason_Cheat, DaltavikWalletUtil.Location_Cheat))
        {
            Debug.LogError("Not enough gold to take " + (-amount));
        }
    }

    [CommandHandler(Description = "Adds diamonds; a negative amount takes diamonds when there are enough")]
    void AddDiamonds(int amount)
    {
        if (HasPlayerData() && !GameController.PlayerData.Currencies.AddDiamonds(amount, DaltavikWalletUtil.Reason_Cheat, DaltavikWalletUtil.Location_Cheat))
        {
            Debug.LogError("Not enough diamonds to take " + (-amount));
        }
    }

    [CommandHandler(Description = "Stars counted on top of the earned ones (0 to stop)")]
    void SetStarCount(int stars)
    {
        // Needs no player data; the value only takes effect through the property while the console
        // exists.
        StarCountCheatValue = stars;
    }

    [CommandHandler(Description = "Adds daily quest tickets and saves")]
    void AddQuestTickets(int amount)
    {
        // QuestManager must also exist. Saving afterwards keeps the change past a restart.
        if (HasPlayerData() && GameController.QuestManager != null)
        {
            GameController.QuestManager.AddTicketsCheat(amount);
            GameController.Instance.SavePlayerData();
        }
    }

    [CommandHandler(Description = "Makes a daily quest of the type active and saves")]
    void AddQuest(QuestType type)
    {
        if (HasPlayerData() && GameController.QuestManager != null)
        {
            GameController.QuestManager.AddQuest(type);
            GameController.Instance.SavePlayerData();
        }
    }

    [CommandHandler(Description = "Leaves 10 seconds of play until the super prize")]
    void SuperPrizeTo10s()
    {
        if (HasPlayerData())
        {
            Singleton<SuperPrize>.Instance.SuperPrizeTo10sCheat();
        }
    }

    [CommandHandler(Description = "Downloads the server's data sheet with this identifier")]
    void ForceDownloadDataSheet(string identifier)
    {
        // Needs no player data, so it can run before any is loaded.
        Singleton<DataManager>.Instance.ConsoleCommand_ForceDownloadDataSheet(identifier);
    }

    #endregion
}
