using UnityEngine;

public static class PowerupTypeExtensions
{
	private const string SUPERHERO_RIDE_IDENTIFIER = Constants.SUPERHERO_BOY_RIDE_IDENTIFIER;

	/// <summary>
	/// The title key from the powerup's data sheet row, e.g. "powerup_shield_title".
	/// </summary>
	public static string GetPowerupTitleLocalizationKey(this PowerupType powerupType)
	{
		DataPowerup powerup = GameController.DataSheet != null
			? GameController.DataSheet.Powerups.GetPowerupByIdentifier(powerupType.GetIdentifier())
			: null;
		if (powerup != null && !string.IsNullOrEmpty(powerup.nameTranslationKey))
		{
			return powerup.nameTranslationKey;
		}

		return string.Format("powerup_{0}_title", powerupType.ToString().ToLowerInvariant());
	}

	/// <summary>
	/// The powerup's icon, stored under GUI/Powerups by its identifier.
	/// </summary>
	public static Sprite GetPowerupSprite(this PowerupType powerupType)
	{
		return URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, "GUI/Powerups/" + powerupType.GetIdentifier());
	}

	/// <summary>
	/// Free when the player holds at least one. The super hero is also free for good once its ride
	/// is owned.
	/// </summary>
	public static bool IsFree(this PowerupType powerupType)
	{
		PlayerData playerData = GameController.PlayerData;
		if (playerData == null || powerupType == PowerupType.None)
		{
			return false;
		}

		if (powerupType == PowerupType.SuperHero && playerData.RideUnlocks.HasUnlocked(SUPERHERO_RIDE_IDENTIFIER))
		{
			return true;
		}

		return playerData.Powerups.GetPowerupCount(powerupType) > 0;
	}

	/// <summary>
	/// Whether the powerup can still be had for an ad or diamonds. The super hero allows only the
	/// data sheet's number of trials ("superhero_free_trials"); shield and coin doubler are always
	/// on offer.
	/// </summary>
	public static bool HasTrialUsesLeft(this PowerupType powerupType)
	{
		switch (powerupType)
		{
			case PowerupType.SuperHero:
				return GameController.PlayerData != null && GameController.PlayerData.PlayerSuperHeroPowerupSelection.AllowSelectSuperHero();
			case PowerupType.Shield:
			case PowerupType.CoinDoubler:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// The store product that unlocks the powerup for good; only the super hero has one.
	/// </summary>
	public static string IAPIdentifier(this PowerupType powerupType)
	{
		if (powerupType == PowerupType.SuperHero && URIAPIds.CharacterProducts.Length > 0)
		{
			return URIAPIds.CharacterProducts[0];
		}

		return string.Empty;
	}
}
