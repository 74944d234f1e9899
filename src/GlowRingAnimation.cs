using UnityEngine;

/// <summary>
/// A pulsing ring that marks something new (the next level on the world map). While visible it
/// scales up and down around its rest size; hidden, its object is off.
/// </summary>
public class GlowRingAnimation : MonoBehaviour
{
	[SerializeField]
	private float pulseSpeed = 2f;

	[Tooltip("Largest extra scale of a pulse; 0.15 grows the ring to 115 %.")]
	[SerializeField]
	private float pulseAmount = 0.15f;

	private Vector3 restScale = Vector3.one;
	private bool hasRestScale;
	private float phase;

	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set
		{
			if (!hasRestScale)
			{
				restScale = transform.localScale;
				hasRestScale = true;
			}

			if (value && !gameObject.activeSelf)
			{
				phase = 0f;
			}
			gameObject.SetActive(value);
			if (!value)
			{
				transform.localScale = restScale;
			}
		}
	}

	private void Awake()
	{
		if (!hasRestScale)
		{
			restScale = transform.localScale;
			hasRestScale = true;
		}
	}

	private void Update()
	{
		phase += Time.unscaledDeltaTime * pulseSpeed;
		float pulse = (Mathf.Sin(phase * Mathf.PI * 2f) + 1f) * 0.5f;
		transform.localScale = restScale * (1f + pulse * pulseAmount);
	}
}
