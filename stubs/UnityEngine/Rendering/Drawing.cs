// Engine stand-in: Graphics, GL, ScreenCapture and StaticBatchingUtility. Nothing is drawn and no
// screen image is kept: GL keeps its matrices, and a screenshot is a blank (black) PNG file of the
// screen's size.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Graphics
	{
		/// <summary>
		/// Textures hold no pixels here, so there is nothing to copy.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		/// <summary>
		/// Draws on the screen in the engine; nothing is drawn here.
		/// </summary>
		public static void DrawTexture(Rect screenRect, Texture texture)
		{
		}
	}

	/// <summary>
	/// The immediate-mode drawing state: the model-view and projection matrices and their stack.
	/// </summary>
	public static class GL
	{
		private static readonly Stack<KeyValuePair<Matrix4x4, Matrix4x4>> stack = new Stack<KeyValuePair<Matrix4x4, Matrix4x4>>();

		private static Matrix4x4 projection = Matrix4x4.identity;

		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

		public static void PushMatrix()
		{
			stack.Push(new KeyValuePair<Matrix4x4, Matrix4x4>(modelview, projection));
		}

		public static void PopMatrix()
		{
			if (stack.Count == 0)
			{
				Debug.LogError("GL.PopMatrix: matrix stack is empty");
				return;
			}
			KeyValuePair<Matrix4x4, Matrix4x4> top = stack.Pop();
			modelview = top.Key;
			projection = top.Value;
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			modelview = Matrix4x4.identity;
			projection = Matrix4x4.Ortho(left, right, bottom, top, -1f, 100f);
		}
	}

	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			CaptureScreenshot(filename, 1);
		}

		/// <summary>
		/// Writes a PNG of the screen's size times superSize. Nothing is drawn, so it is blank
		/// (opaque black). A relative file name goes under Application.persistentDataPath, as on
		/// mobile.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			if (string.IsNullOrEmpty(filename))
			{
				throw new ArgumentException("filename is empty");
			}
			int scale = Math.Max(1, superSize);
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			try
			{
				string dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
				{
					Directory.CreateDirectory(dir);
				}
				File.WriteAllBytes(path, PngEncoder.EncodeBlank(Camera.ScreenWidth * scale, Camera.ScreenHeight * scale));
			}
			catch (IOException e)
			{
				Debug.LogError("Failed to store screen shot (" + path + "): " + e.Message);
			}
			catch (UnauthorizedAccessException e)
			{
				Debug.LogError("Failed to store screen shot (" + path + "): " + e.Message);
			}
		}
	}

	/// <summary>
	/// Joins static meshes for drawing in the engine; nothing is drawn here, so nothing changes.
	/// </summary>
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}

		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
		}
	}
}
