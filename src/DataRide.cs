/*
 * Turns one raw sheet row for a ride into a selectable entry with starting stats, costs and
 * presentation options. It also builds the resource paths its menu images load from. The paths and
 * the translation key come from identifier, and a non-empty characterIconOverride sends both
 * images to the character folders instead.
 */
using System;
using static RawDataSheet;
using UnityEngine;

[Serializable]
public sealed class DataRide : DataSelectable
{
	/// <summary>
	/// Zero means the ride keeps the default camera field of view, which is exactly what
	/// IsCameraOverride tests.
	/// </summary>
	public float cameraFOVOverride;

	public string fixedCharacter = string.Empty;

	public string characterIconOverride = string.Empty;

	public int startingAcceleration;

	public int startingSpeed;

	public int startingStrength;

	/// <summary>
	/// Copies the row field by field, including the inherited cost, availability and display
	/// fields.
	/// </summary>
	public DataRide(RawDataRide data)
	{
		id = data.id;
		identifier = data.identifier;
		name = data.rideName;
		startingAcceleration = data.startingAcceleration;
		startingSpeed = data.startingSpeed;
		startingStrength = data.startingStrength;
		diamondCost = data.diamondCost;
		goldCost = data.goldCost;
		goldUnlockLevel = data.goldUnlockLevel;
		available = data.available;
		iap = data.iap;
		cameraFOVOverride = data.cameraFovOverride;
		showIfNotPurchased = data.showIfNotPurchased;
		excludeReward = data.excludeReward;
		fixedCharacter = data.fixedCharacter;
		highlightEffect = data.highlightEffect;
		characterIconOverride = data.characterIconOverride;
		incompatibleGhost = data.incompatibleGhost;
		// A null materialOverride gives ShadingType.Default; any other text is parsed into the
		// enum.
		shadingType = ((data.materialOverride == null) ? ShadingType.Default : data.materialOverride.ParseIdentifierEnum<ShadingType>());
		superTurboEffect = data.superTurboEffect;
	}

	public bool IsCameraOverride
	{
		get
		{
			return cameraFOVOverride != 0f;
		}
	}

	public override string GetTranslationKey()
	{
		return "menu_rideselect_item_" + identifier + "_txt";
	}

	/// <summary>
	/// For identifier "bike" with no override the path is "GUI/Rides/Large/bike"; with
	/// characterIconOverride "girl" it becomes "GUI/Characters/Large/girl". An empty override
	/// counts the same as null.
	/// </summary>
	public override string GetLargeImagePath()
	{
		if (string.IsNullOrEmpty(characterIconOverride))
		{
			return "GUI/Rides/Large/" + identifier;
		}
		return "GUI/Characters/Large/" + characterIconOverride;
	}

	public override string GetSmallImagePath()
	{
		if (string.IsNullOrEmpty(characterIconOverride))
		{
			return "GUI/Rides/Small/" + identifier;
		}
		return "GUI/Characters/Small/" + characterIconOverride;
	}

	/// <summary>
	/// Loads from the path built above, so the override decides which sprite comes back.
	/// </summary>
	public Sprite GetLargeImage()
	{
		return URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, GetLargeImagePath());
	}

	public Sprite GetSmallImage()
	{
		return URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, GetSmallImagePath());
	}

	public override DataSelectableType GetDataSelectableType()
	{
		return DataSelectableType.Ride;
	}
}
