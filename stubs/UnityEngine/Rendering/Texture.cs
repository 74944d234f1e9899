// Engine stand-in: Texture, Texture2D and RenderTexture. Art is a blank placeholder that holds no
// pixels; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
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
	}

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// A blank, empty texture (art loaded through Resources is such a placeholder).
		/// </summary>
		private Texture2D()
		{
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

		/// <summary>
		/// A blank texture has no pixels to sample: clear.
		/// </summary>
		public Color GetPixelBilinear(float u, float v)
		{
			return Color.clear;
		}
	}

	public class RenderTexture : Texture
	{
		private int widthValue;

		private int heightValue;

		public override int width
		{
			get { return widthValue; }
			set { widthValue = value; }
		}

		public override int height
		{
			get { return heightValue; }
			set { heightValue = value; }
		}
	}
}
