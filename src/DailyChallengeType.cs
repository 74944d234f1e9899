/// <summary>
/// Two challenge kinds; TimeChallenge is 0, the default.
/// </summary>
public enum DailyChallengeType
{
	TimeChallenge,
	ScoreChallenge
}
