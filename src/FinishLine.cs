using UnityEngine;

/// <summary>
/// Trigger on the finish piece. It is cached with the checkpoints (a revive point just before the
/// line), and the racing player crossing it finishes the level.
/// </summary>
public class FinishLine : CheckPoint
{
	public override void OnTriggerEnter(Collider other)
	{
		if (!LevelManager.IsRacingPlayer(other))
		{
			return;
		}

		SingleSceneSingleton<LevelManager>.Instance.FinishLevel();
	}
}
