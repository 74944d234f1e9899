/// <summary>
/// Challenge progress states; None is -1, so NotYetStarted takes 0.
/// </summary>
public enum DailyChallengeState
{
	None				= -1,
	NotYetStarted,
	LoadingRace,
	Racing,
	CompletedRace,
	CompletedAllRaces	
}
