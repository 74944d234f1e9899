// Engine stand-in: Texture, Texture2D and RenderTexture. Textures keep real pixels (sampled with
// their wrap mode, copied by ReadPixels and Graphics.Blit, written out by EncodeToPNG); nothing is
// uploaded or drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		ETC_RGB4 = 34,
		ETC2_RGB = 45,
		ETC2_RGBA8 = 47,
		RG16 = 62,
		R8 = 63
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGB64 = 10,
		ARGBFloat = 11,
		RGFloat = 12,
		RGHalf = 13,
		RFloat = 14,
		RHalf = 15,
		R8 = 16
	}

	public class Texture : Object
	{
		private TextureWrapMode wrapModeValue = TextureWrapMode.Repeat;

		private FilterMode filterModeValue = FilterMode.Bilinear;

		private int anisoLevelValue = 1;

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

		public TextureWrapMode wrapMode
		{
			get { return wrapModeValue; }
			set { wrapModeValue = value; }
		}

		public FilterMode filterMode
		{
			get { return filterModeValue; }
			set { filterModeValue = value; }
		}

		public int anisoLevel
		{
			get { return anisoLevelValue; }
			set { anisoLevelValue = value; }
		}

		public Vector2 texelSize
		{
			get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); }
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

		private TextureFormat formatValue = TextureFormat.RGBA32;

		private int mipCount = 1;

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

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentException("Failed to create texture because of invalid parameters.");
			}
			pixelsOwner = this;
			Allocate(width, height, textureFormat, mipChain);
		}

		private void Allocate(int w, int h, TextureFormat textureFormat, bool mipChain)
		{
			pixelsOwner = this;
			widthValue = w;
			heightValue = h;
			formatValue = textureFormat;
			mipCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(w, h), 2)) : 1;
			pixels = new Color[w * h];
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

		public TextureFormat format
		{
			get { return formatValue; }
		}

		public int mipmapCount
		{
			get { return mipCount; }
		}

		public bool isReadable
		{
			get { return true; }
		}

		internal override Color[] PixelStore
		{
			get { return pixels; }
		}

		/// <summary>
		/// The color as this format keeps it: 8-bit formats round each channel to 1/255 (RGB24
		/// drops alpha, Alpha8 keeps only alpha), half formats round to half precision, float
		/// formats keep it as is.
		/// </summary>
		private Color Store(Color c)
		{
			switch (formatValue)
			{
				case TextureFormat.RGBAFloat:
				case TextureFormat.RGFloat:
				case TextureFormat.RFloat:
					return c;
				case TextureFormat.RGBAHalf:
				case TextureFormat.RGHalf:
				case TextureFormat.RHalf:
					return new Color((float)(Half)c.r, (float)(Half)c.g, (float)(Half)c.b, (float)(Half)c.a);
				case TextureFormat.RGB24:
				case TextureFormat.RGB565:
				case TextureFormat.DXT1:
				case TextureFormat.ETC_RGB4:
				case TextureFormat.ETC2_RGB:
				{
					Color32 q = c;
					q.a = 255;
					return q;
				}
				case TextureFormat.Alpha8:
				{
					Color32 q = c;
					return new Color(1f, 1f, 1f, q.a / 255f);
				}
				default:
					return (Color)(Color32)c;
			}
		}

		public Color GetPixel(int x, int y)
		{
			return SampleWrapped(pixels, x, y);
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return SampleBilinear(pixels, u, v);
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > widthValue || y + blockHeight > heightValue)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + widthValue + " or " + y + " + " + blockHeight + " > " + heightValue + ")");
			}
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(pixels, (y + row) * widthValue + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				result[i] = pixels[i];
			}
			return result;
		}

		/// <summary>
		/// A pixel outside the texture is left alone.
		/// </summary>
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= widthValue || y >= heightValue)
			{
				return;
			}
			OwnPixels();
			pixels[y * widthValue + x] = Store(color);
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, widthValue, heightValue, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null)
			{
				throw new ArgumentNullException("colors");
			}
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > widthValue || y + blockHeight > heightValue)
			{
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + widthValue + " or " + y + " + " + blockHeight + " > " + heightValue + ")");
			}
			if (colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			OwnPixels();
			for (int row = 0; row < blockHeight; row++)
			{
				for (int col = 0; col < blockWidth; col++)
				{
					pixels[(y + row) * widthValue + x + col] = Store(colors[row * blockWidth + col]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null)
			{
				throw new ArgumentNullException("colors");
			}
			Color[] converted = new Color[colors.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				converted[i] = colors[i];
			}
			SetPixels(converted);
		}

		/// <summary>
		/// Sends the pixels to the graphics card in the engine; here the pixels are already where
		/// they are read from.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		/// <summary>
		/// New size and format; the content is cleared.
		/// </summary>
		public bool Resize(int width, int height)
		{
			return Resize(width, height, formatValue, mipCount > 1);
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			if (width <= 0 || height <= 0)
			{
				return false;
			}
			Allocate(width, height, format, hasMipMap);
			return true;
		}

		/// <summary>
		/// Copies a rectangle (pixels, origin bottom-left) of the active render texture, or of the
		/// screen when none is active, to (destX, destY). Nothing is drawn on the screen, so it
		/// reads as opaque black.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture target = RenderTexture.active;
			Color[] from = target != null ? target.PixelStore : null;
			int sourceWidth = target != null ? target.width : Camera.ScreenWidth;
			int sourceHeight = target != null ? target.height : Camera.ScreenHeight;
			int sx = Mathf.RoundToInt(source.x);
			int sy = Mathf.RoundToInt(source.y);
			int w = Mathf.RoundToInt(source.width);
			int h = Mathf.RoundToInt(source.height);
			if (sx < 0 || sy < 0 || sx + w > sourceWidth || sy + h > sourceHeight)
			{
				Debug.LogError("Trying to read pixel out of bounds");
				return;
			}
			for (int row = 0; row < h; row++)
			{
				for (int col = 0; col < w; col++)
				{
					Color c = from != null ? from[(sy + row) * sourceWidth + sx + col] : Color.black;
					SetPixel(destX + col, destY + row, c);
				}
			}
		}

		/// <summary>
		/// A PNG file image of the pixels: RGB for formats without alpha, RGBA otherwise.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			bool alpha = formatValue != TextureFormat.RGB24 && formatValue != TextureFormat.RGB565 && formatValue != TextureFormat.DXT1
				&& formatValue != TextureFormat.ETC_RGB4 && formatValue != TextureFormat.ETC2_RGB;
			return PngEncoder.Encode(widthValue, heightValue, pixels, alpha);
		}
	}

	public class RenderTexture : Texture
	{
		private static RenderTexture activeTexture;

		private int widthValue;

		private int heightValue;

		private int depthValue;

		private RenderTextureFormat formatValue;

		private Color[] pixels;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			widthValue = width;
			heightValue = height;
			depthValue = depth;
			formatValue = format;
		}

		/// <summary>
		/// The render target that ReadPixels reads from; null is the screen.
		/// </summary>
		public static RenderTexture active
		{
			get { return activeTexture; }
			set { activeTexture = value; }
		}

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

		public int depth
		{
			get { return depthValue; }
			set { depthValue = value; }
		}

		public RenderTextureFormat format
		{
			get { return formatValue; }
			set { formatValue = value; }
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

		public bool IsCreated()
		{
			return pixels != null;
		}

		/// <summary>
		/// Frees the pixels; the next use creates them again, cleared.
		/// </summary>
		public void Release()
		{
			pixels = null;
		}
	}
}
