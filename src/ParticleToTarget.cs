using UnityEngine;

/// <summary>
/// Receiver of particles flown to it by a ParticleToTargetEmitter (coins flying to the gold
/// counter). Each arrival makes it give a short punch in scale.
/// </summary>
public class ParticleToTarget : MonoBehaviour
{
	[SerializeField]
	private float punchScale = 0.2f;

	[SerializeField]
	private float punchDuration = 0.15f;

	private Vector3 restScale = Vector3.one;
	private float punchTimeLeft;

	private void Awake()
	{
		restScale = transform.localScale;
	}

	public void OnParticleReachedTarget()
	{
		punchTimeLeft = punchDuration;
	}

	private void Update()
	{
		if (punchTimeLeft <= 0f)
		{
			return;
		}

		punchTimeLeft = Mathf.Max(0f, punchTimeLeft - Time.unscaledDeltaTime);
		float t = punchDuration > 0f ? punchTimeLeft / punchDuration : 0f;
		transform.localScale = restScale * (1f + punchScale * t);
	}
}
