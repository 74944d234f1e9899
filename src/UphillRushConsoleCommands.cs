using UnityEngine;
using Opencoding.Console;
using UR.Player;
using UnityEngine.SceneManagement;

public class UphillRushConsoleCommands : MonoBehaviour
{
    static int starCountCheatValue = 0;
    /// <summary>
    /// Reads 0 and ignores writes while no DebugConsole instance exists, so the cheat value only
    /// has an effect when the console is present.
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
}
