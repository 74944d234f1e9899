/*
 * Asset of store icon sprites. GetIconSpriteByImagePath uses the path as an array index and
 * returns null for non-numeric or too-large values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/StoreIcons", fileName = "StoreIcons")]
public class StoreIcons : ScriptableObject
{
	public Sprite[] Sprites;

	public Sprite NoadsSprite;

	public Sprite GetIconSpriteByImagePath(string productImagePath)
	{
		int result = 0;
		if (!int.TryParse(productImagePath, out result))
		{
			return null;
		}
		if (result > Sprites.Length - 1)
		{
			return null;
		}
		return Sprites[result];
	}
}
