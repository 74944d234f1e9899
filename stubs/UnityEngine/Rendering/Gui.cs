// Engine stand-in: Gizmos (editor drawing), GUI and GUIStyle (immediate-mode screen text). Nothing
// is drawn; the colors, matrix and style values are kept.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}

		/// <summary>
		/// Font size in points; 0 is the font's own size.
		/// </summary>
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
		}
	}
}
