using UnityEngine;

/// <summary>
/// A coin or diamond on the track. The racing player collects it by touching it: the level counts
/// it, the pickup effect plays and the pickup hides until the track is reset.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Pickup : ResettableComponent
{
	public enum Kind
	{
		Coin,
		Diamond
	}

	[SerializeField]
	private Kind kind = Kind.Coin;

	[SerializeField]
	private int amount = 1;

	[SerializeField]
	private ParticleSystem pickupEffect;

	private bool isCollected;

	/// <summary>
	/// The effect played on collection; coins swap it while the coin doubler is on.
	/// </summary>
	public ParticleSystem PickupEffect
	{
		get { return pickupEffect; }
		set { pickupEffect = value; }
	}

	public Kind PickupKind
	{
		get { return kind; }
	}

	public int Amount
	{
		get { return amount; }
	}

	private void OnTriggerEnter(Collider other)
	{
		if (isCollected || !LevelManager.IsRacingPlayer(other))
		{
			return;
		}

		Collect();
		SingleSceneSingleton<LevelManager>.Instance.OnPickupCollected(this);
	}

	private void Collect()
	{
		isCollected = true;
		if (pickupEffect != null)
		{
			pickupEffect.Play();
		}
		SetVisible(false);
	}

	public override void ResetComponent()
	{
		isCollected = false;
		if (pickupEffect != null)
		{
			pickupEffect.Stop();
		}
		SetVisible(true);
	}

	/// <summary>
	/// Shows or hides the pickup's renderers and colliders; the effect stays on so it can play out.
	/// </summary>
	private void SetVisible(bool visible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}

		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = visible;
		}
	}
}
