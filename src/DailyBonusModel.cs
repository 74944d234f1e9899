using UnityEngine;

/// <summary>
/// The daily bonus tab of the spreadsheet models that DataSheetManager holds. The daily login
/// bonus itself is granted from the data sheet's rewards (PlayerDailyLoginModel, RewardManager).
/// </summary>
public class DailyBonusModel : ScriptableObject
{
}
