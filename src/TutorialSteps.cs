/// <summary>
/// The tutorial's steps by number. Steps 1 and 2 pick the runner, 3 to 5 teach the controls in
/// the first level, 6 and 7 lead to the second level, then the ride and boost steps follow; the
/// tutorial ends after LastStep (or the data sheet's "end_tutorial_after_step").
/// </summary>
public static class TutorialSteps
{
	/// <summary>
	/// The pack offers are closed while the player picks a character.
	/// </summary>
	public const int OffersChooseCharacter = 8;

	/// <summary>
	/// The ride selection is reached; its dialog asks to pick the ride.
	/// </summary>
	public const int ChooseRide = 9;

	/// <summary>
	/// The ride dialog is up and the ride must be picked.
	/// </summary>
	public const int ChooseRide1 = ChooseRide + 1;

	/// <summary>
	/// The ride is picked; the dialog asks to upgrade the boost and then to go back and choose
	/// the level.
	/// </summary>
	public const int ChooseLevel2 = ChooseRide + 2;

	public const int BoostUpgradeDialogue = ChooseLevel2;

	/// <summary>
	/// The powerup is used in the level; the tutorial ends after this step.
	/// </summary>
	public const int LastStep = 14;
}
