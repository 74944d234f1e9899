// Engine stand-in: Sprite, a rectangle of a texture with a pivot. Nothing is drawn; Create checks
// the rect as the engine does and keeps the texture.
using System;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Texture2D textureValue;

		/// <summary>
		/// A blank sprite (art loaded through Resources is such a placeholder): its texture is a
		/// blank, empty one of the same name.
		/// </summary>
		private Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>
		/// The rect (pixels) must lie inside the texture; pivot is normalized over the rect
		/// ((0, 0) is its bottom-left corner).
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (ReferenceEquals(texture, null))
			{
				throw new ArgumentNullException("texture");
			}
			if (pixelsPerUnit <= 0f)
			{
				Debug.LogError("Sprite.Create: pixelsPerUnit must be set to a positive non-zero value.");
				return null;
			}
			if (rect.x < 0f || rect.y < 0f || rect.width < 0f || rect.height < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a texture of (" + texture.width + ", " + texture.height + ")");
				return null;
			}
			Sprite sprite = new Sprite();
			sprite.textureValue = texture;
			return sprite;
		}

		public Texture2D texture
		{
			get
			{
				if (ReferenceEquals(textureValue, null))
				{
					textureValue = Texture2D.Blank(name);
				}
				return textureValue;
			}
		}
	}
}
