/// <summary>
/// The ids of the tutorial dialogs shown in the selection screen. The dialog of step 11 serves
/// both the level and the boost request.
/// </summary>
public static class StepDialogSetupStepId
{
	public const string RideSelection = "step_10";

	public const string ChooseLevel1 = "step_11";

	public const string ChooseLevel2 = ChooseLevel1;

	public const string BoostUpgradeDialogue = ChooseLevel1;
}
