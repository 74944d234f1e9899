using UnityEngine.UI;

/// <summary>
/// An image that shows one digit (or sign) of a number made of sprites, and knows the width it
/// takes in a row of such images.
/// </summary>
public class NumberImage : Image
{
	private float layoutWidth;

	/// <summary>
	/// Shows spriteNumber's sprite; null shows none and takes no width.
	/// </summary>
	public void SetSpriteNumber(ImageNumberTimer.SpriteNumber spriteNumber)
	{
		if (spriteNumber == null)
		{
			sprite = null;
			layoutWidth = 0f;
			return;
		}
		sprite = spriteNumber.sprite;
		layoutWidth = spriteNumber.layoutWidth;
	}

	public float GetLayoutWidth()
	{
		return layoutWidth;
	}
}
