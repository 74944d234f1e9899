// Engine stand-in: Texture, Texture2D and RenderTexture. Textures keep real pixels (sampled with
// their wrap and filter modes, copied by Graphics.Blit); nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public class Texture : Object
	{
		private TextureWrapMode wrapModeValue = TextureWrapMode.Repeat;

		private FilterMode filterModeValue = FilterMode.Bilinear;

		protected Texture()
		{
		}

		public virtual int width
		{
			get { return 0; }
			set { throw new NotSupportedException("Setting the width of this texture is not supported."); }
		}

		public virtual int height
		{
			get { return 0; }
			set { throw new NotSupportedException("Setting the height of this texture is not supported."); }
		}

		/// <summary>
		/// The pixels (row by row from the bottom), or null when the texture holds none.
		/// </summary>
		internal virtual Color[] PixelStore
		{
			get { return null; }
		}

		/// <summary>
		/// The pixel at integer coordinates, outside ones wrapped or clamped by the wrap mode.
		/// </summary>
		internal Color SampleWrapped(Color[] pixels, int x, int y)
		{
			int w = width;
			int h = height;
			if (pixels == null || w <= 0 || h <= 0)
			{
				return Color.clear;
			}
			x = Wrap(x, w);
			y = Wrap(y, h);
			return pixels[y * w + x];
		}

		private int Wrap(int i, int size)
		{
			switch (wrapModeValue)
			{
				case TextureWrapMode.Clamp:
					return Mathf.Clamp(i, 0, size - 1);
				case TextureWrapMode.Mirror:
				{
					int period = size * 2;
					int m = ((i % period) + period) % period;
					return m < size ? m : period - 1 - m;
				}
				case TextureWrapMode.MirrorOnce:
				{
					int m = i < 0 ? -i - 1 : i;
					return Mathf.Clamp(m, 0, size - 1);
				}
				default:
					return ((i % size) + size) % size;
			}
		}

		/// <summary>
		/// A sample at normalized coordinates by the filter mode: the nearest pixel with Point,
		/// else bilinear.
		/// </summary>
		internal Color SampleFiltered(Color[] pixels, float u, float v)
		{
			if (filterModeValue == FilterMode.Point)
			{
				return SampleWrapped(pixels, Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height));
			}
			return SampleBilinear(pixels, u, v);
		}

		/// <summary>
		/// Bilinear sample at normalized coordinates (0..1 across the texture, pixel centers at
		/// (i + 0.5) / size).
		/// </summary>
		internal Color SampleBilinear(Color[] pixels, float u, float v)
		{
			int w = width;
			int h = height;
			if (pixels == null || w <= 0 || h <= 0)
			{
				return Color.clear;
			}
			float x = u * w - 0.5f;
			float y = v * h - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			Color c00 = SampleWrapped(pixels, x0, y0);
			Color c10 = SampleWrapped(pixels, x0 + 1, y0);
			Color c01 = SampleWrapped(pixels, x0, y0 + 1);
			Color c11 = SampleWrapped(pixels, x0 + 1, y0 + 1);
			Color bottom = c00 * (1f - fx) + c10 * fx;
			Color top = c01 * (1f - fx) + c11 * fx;
			return bottom * (1f - fy) + top * fy;
		}
	}

	public sealed class Texture2D : Texture
	{
		private int widthValue;

		private int heightValue;

		private Color[] pixels = new Color[0];

		/// <summary>
		/// The texture whose pixels the array above is. A copied texture (Instantiate copies the
		/// fields) sees another owner and takes its own copy of the pixels.
		/// </summary>
		private Texture2D pixelsOwner;

		/// <summary>
		/// A blank, empty texture (art loaded through Resources is such a placeholder).
		/// </summary>
		private Texture2D()
		{
			pixelsOwner = this;
		}

		/// <summary>
		/// A blank, empty texture of the given name.
		/// </summary>
		internal static Texture2D Blank(string name)
		{
			Texture2D blank = new Texture2D();
			blank.name = name;
			return blank;
		}

		public override string name
		{
			get { return base.name; }
			set
			{
				OwnPixels();
				base.name = value;
			}
		}

		private void OwnPixels()
		{
			if (!ReferenceEquals(pixelsOwner, this))
			{
				pixels = (Color[])pixels.Clone();
				pixelsOwner = this;
			}
		}

		public override int width
		{
			get { return widthValue; }
			set { throw new NotSupportedException("Can't set the width of a Texture2D."); }
		}

		public override int height
		{
			get { return heightValue; }
			set { throw new NotSupportedException("Can't set the height of a Texture2D."); }
		}

		internal override Color[] PixelStore
		{
			get { return pixels; }
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return SampleBilinear(pixels, u, v);
		}
	}

	public class RenderTexture : Texture
	{
		private int widthValue;

		private int heightValue;

		private Color[] pixels;

		public override int width
		{
			get { return widthValue; }
			set
			{
				if (pixels != null)
				{
					Debug.LogError("Setting width of already created render texture is not supported!");
					return;
				}
				widthValue = value;
			}
		}

		public override int height
		{
			get { return heightValue; }
			set
			{
				if (pixels != null)
				{
					Debug.LogError("Setting height of already created render texture is not supported!");
					return;
				}
				heightValue = value;
			}
		}

		/// <summary>
		/// Created on first use, as in the engine.
		/// </summary>
		internal override Color[] PixelStore
		{
			get
			{
				Create();
				return pixels;
			}
		}

		public bool Create()
		{
			if (pixels == null)
			{
				if (widthValue <= 0 || heightValue <= 0)
				{
					Debug.LogError("RenderTexture.Create failed: width & height must be larger than 0");
					return false;
				}
				pixels = new Color[widthValue * heightValue];
			}
			return true;
		}
	}
}
