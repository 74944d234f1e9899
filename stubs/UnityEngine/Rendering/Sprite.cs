// Engine stand-in: Sprite, a rectangle of a texture with a pivot. Nothing is drawn; the rect,
// pivot and bounds are kept and computed as in the engine.
using System;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Texture2D textureValue;

		private Rect rectValue;

		private Vector2 pivotValue;

		private float pixelsPerUnitValue = 100f;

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
			sprite.rectValue = rect;
			sprite.pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnitValue = pixelsPerUnit;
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

		/// <summary>
		/// The sprite's rectangle on its texture, in pixels.
		/// </summary>
		public Rect rect
		{
			get { return rectValue; }
		}

		public Rect textureRect
		{
			get { return rectValue; }
		}

		/// <summary>
		/// The pivot in pixels from the rect's bottom-left corner.
		/// </summary>
		public Vector2 pivot
		{
			get { return pivotValue; }
		}

		public float pixelsPerUnit
		{
			get { return pixelsPerUnitValue; }
		}

		public Vector4 border
		{
			get { return Vector4.zero; }
		}

		/// <summary>
		/// The sprite's box in world units around its pivot.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rectValue.width, rectValue.height) / pixelsPerUnitValue;
				Vector2 center = (new Vector2(rectValue.width * 0.5f, rectValue.height * 0.5f) - pivotValue) / pixelsPerUnitValue;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}
	}
}
