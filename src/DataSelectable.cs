/*
 * Base record for items offered in a selection menu, holding identity, prices, availability and
 * display flags. Its virtual defaults are meant for subclasses to replace. Costs and the in-app
 * purchase id use the anti-cheat obscured types, so their values are held encoded in memory.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using static RawDataSheet;

[Serializable]
public abstract class DataSelectable
{
	public int id;

	public string identifier;

	public string name;

	public ObscuredInt diamondCost;

	public ObscuredInt goldCost;

	public int goldUnlockLevel;

	public bool available;

	public ObscuredString iap;

	public bool excludeReward;

	public bool highlightEffect;

	public bool incompatibleGhost;

	public bool showIfNotPurchased;

	public bool superTurboEffect;

	public ShadingType shadingType;

	/// <summary>
	/// Defaults are no translation key, a generic VIP image, no small image and the Character type.
	/// </summary>
	public virtual string GetTranslationKey()
	{
		return null;
	}

	public virtual string GetLargeImagePath()
	{
		return "GUI/vip_product_image";
	}

	public virtual string GetSmallImagePath()
	{
		return null;
	}

	public virtual DataSelectableType GetDataSelectableType()
	{
		return DataSelectableType.Character;
	}
}
