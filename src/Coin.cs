/*
 * Swaps a coin's material and pickup effect between normal and doubled versions whenever
 * LevelManager raises onCoinMaterialsUpdate. It subscribes on enable while a LevelManager exists.
 */
using UnityEngine;

[RequireComponent(typeof(Pickup))]
public class Coin : MonoBehaviour
{
	[SerializeField] private MeshRenderer meshRenderer;

	[Header("References")]
	[SerializeField] private Material coinNormal;
	[SerializeField] private Material coinDoubled;
	[SerializeField] private ParticleSystem pickupEffectDoubled;
	[SerializeField] private Pickup pickupScript;

	private ParticleSystem pickupEffectOld;
	private bool hasAddedEvent;
	private bool doubledEffectIsActive;

	#region Unity Methods
	void Awake()
	{
		if (pickupScript == null)
		{
			pickupScript = GetComponent<Pickup>();
		}
		// Keeps the effect set on the Pickup at start, so it can be put back when the doubled
		// effect turns off.
		pickupEffectOld = pickupScript.PickupEffect;
	}

	void OnEnable()
	{
		// hasAddedEvent stops the handler from being added twice across repeated enables.
		if (hasAddedEvent)
			return;

		if (SingleSceneSingleton<LevelManager>.Exists)
		{
			LevelManager.Instance.onCoinMaterialsUpdate += OnCoinMaterialRefresh;
			hasAddedEvent = true;
		}
	}

	void OnDisable()
	{
		if (!hasAddedEvent)
			return;

		// In the two daily challenge modes the handler stays attached and hasAddedEvent stays
		// true, so re-enabling adds nothing.
		if (SingleSceneSingleton<LevelManager>.Exists && Singleton<GameController>.Exists && Singleton<GameController>.Instance.GameMode != GameMode.DailyChallenge && Singleton<GameController>.Instance.GameMode != GameMode.DailyScoreChallenge)
		{
			LevelManager.Instance.onCoinMaterialsUpdate -= OnCoinMaterialRefresh;
			hasAddedEvent = false;
		}
	}
	#endregion

	void OnCoinMaterialRefresh(bool enableDoubledEffect)
	{
		// Repeated calls with the same state change nothing.
		if (doubledEffectIsActive == enableDoubledEffect)
			return;

		doubledEffectIsActive = enableDoubledEffect;

		meshRenderer.material = enableDoubledEffect ? coinDoubled : coinNormal;
		pickupScript.PickupEffect = enableDoubledEffect ? pickupEffectDoubled : pickupEffectOld;
	}
}
