/// <summary>
/// Score of one run. Points for broken obstacles count at once (the normal trial score); points
/// for flips wait as the delayed trial score until the ride lands, and a crash loses them. The
/// score at the last checkpoint is kept so a restart from there goes back to it.
/// </summary>
public class ScoreManager
{
	private int normalTrialScore;
	private int delayedTrialScore;
	private int checkpointScore;

	public int NormalTrialScore
	{
		get { return normalTrialScore; }
	}

	public int DelayedTrialScore
	{
		get { return delayedTrialScore; }
	}

	public void AddScore(int points)
	{
		normalTrialScore += points;
	}

	public void AddDelayedScore(int points)
	{
		delayedTrialScore += points;
	}

	/// <summary>
	/// Moves the waiting points into the score, on landing.
	/// </summary>
	public void BankDelayedScore()
	{
		normalTrialScore += delayedTrialScore;
		delayedTrialScore = 0;
	}

	/// <summary>
	/// Loses the waiting points, on a crash.
	/// </summary>
	public void DropDelayedScore()
	{
		delayedTrialScore = 0;
	}

	/// <summary>
	/// Remembers the current score as the one a restart from the checkpoint returns to.
	/// </summary>
	public void SaveCheckpointScore()
	{
		checkpointScore = normalTrialScore;
	}

	public void RestoreCheckpointScore()
	{
		normalTrialScore = checkpointScore;
		delayedTrialScore = 0;
	}

	public void ResetScore()
	{
		normalTrialScore = 0;
		delayedTrialScore = 0;
		checkpointScore = 0;
	}

	/// <summary>
	/// Shows the score a recorded run had at this sample (when watching a ghost).
	/// </summary>
	public void UpdateScoreFromRecord(RecordObject record)
	{
		if (record == null)
		{
			return;
		}

		normalTrialScore = (int)record.score;
		delayedTrialScore = 0;
	}
}
