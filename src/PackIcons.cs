using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The images of the packs: the thumbnail on a pack's cell and the banner in its popups. A pack
/// without an image set here uses the one stored under its reward key (e.g.
/// "GUI/Packs/Thumbs/PACK_1").
/// </summary>
public class PackIcons : ScriptableObject
{
	private const string RESOURCE_PATH = "PackIcons";
	private const string THUMB_FOLDER = "GUI/Packs/Thumbs/";
	private const string BANNER_FOLDER = "GUI/Packs/Banners/";

	[Serializable]
	public class PackIconSet
	{
		public int packId;
		public Sprite thumb;
		public Sprite banner;
	}

	[SerializeField] private List<PackIconSet> iconSets = new List<PackIconSet>();

	private static PackIcons instance;

	/// <summary>
	/// The PackIcons asset of the resources, or an empty set when there is none.
	/// </summary>
	public static PackIcons GetInstance()
	{
		if (instance == null)
		{
			instance = Resources.Load<PackIcons>(RESOURCE_PATH);
			if (instance == null)
			{
				instance = CreateInstance<PackIcons>();
			}
		}
		return instance;
	}

	public Sprite GetSpriteThumbByPack(DataIAPPack pack)
	{
		if (pack == null)
		{
			return null;
		}

		PackIconSet iconSet = GetIconSet(pack.id);
		if (iconSet != null && iconSet.thumb != null)
		{
			return iconSet.thumb;
		}
		return URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, THUMB_FOLDER + pack.packRewardKey);
	}

	public Sprite GetSpriteBannerByPackId(DataIAPPack pack)
	{
		if (pack == null)
		{
			return null;
		}

		PackIconSet iconSet = GetIconSet(pack.id);
		if (iconSet != null && iconSet.banner != null)
		{
			return iconSet.banner;
		}
		return URResources.Load<Sprite>(ResourceType.IP_SPECIFIC, BANNER_FOLDER + pack.packRewardKey);
	}

	/// <summary>
	/// Gives the image the material of the pack's shading (neon packs glow) and returns it.
	/// </summary>
	public Image UpdateMaterialOfImageWithPack(Image image, DataIAPPack pack)
	{
		if (image == null || pack == null || GameController.DataSheet == null)
		{
			return image;
		}

		image.material = GameController.DataSheet.IAPPacks.GetMaterialOverride(pack.id).GetMaterial();
		return image;
	}

	private PackIconSet GetIconSet(int packId)
	{
		for (int i = 0; i < iconSets.Count; i++)
		{
			if (iconSets[i] != null && iconSets[i].packId == packId)
			{
				return iconSets[i];
			}
		}
		return null;
	}
}
