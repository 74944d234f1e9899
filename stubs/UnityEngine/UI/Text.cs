// Stand-in for the engine's UI text (UnityEngine.UI.Text) and its text generator
// (UnityEngine.TextGenerator): the text and its settings are kept; the layout is an estimate in
// which every glyph advances half the font size, lines wrap at the rect's width and are
// fontSize * lineSpacing apart, from the rect's upper left corner; rich text tags take no room.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	/// <summary>
	/// Where a character's cursor is (the top left of its cell) and how far it advances.
	/// </summary>
	public struct UICharInfo
	{
		public Vector2 cursorPos;

		public float charWidth;
	}

	/// <summary>
	/// A laid out line: its height.
	/// </summary>
	public struct UILineInfo
	{
		public int height;
	}

	public sealed class TextGenerator
	{
		/// <summary>
		/// A glyph's advance as a share of the font size.
		/// </summary>
		internal const float AdvancePerFontSize = 0.5f;

		private static readonly Regex RichTextTag = new Regex("^</?(b|i|color(=[^<>]*)?|size(=[^<>]*)?|material(=[^<>]*)?)>$");

		private readonly List<UICharInfo> m_Characters = new List<UICharInfo>();

		private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

		private struct Line
		{
			public int start;

			public float width;
		}

		/// <summary>
		/// One entry per character of the text, plus one for the cursor after the last.
		/// </summary>
		public int characterCount
		{
			get { return m_Characters.Count; }
		}

		public IList<UICharInfo> characters
		{
			get { return m_Characters; }
		}

		public int fontSizeUsedForBestFit { get; private set; }

		public UICharInfo[] GetCharactersArray()
		{
			return m_Characters.ToArray();
		}

		public UILineInfo[] GetLinesArray()
		{
			return m_Lines.ToArray();
		}

		/// <summary>
		/// Lays the text out in the extents (local space of the text's rect).
		/// </summary>
		internal void Populate(string text, Rect extents, int size, float lineSpacing)
		{
			text = text ?? string.Empty;
			bool[] zeroWidth = ZeroWidthCharacters(text);
			fontSizeUsedForBestFit = size;
			m_Characters.Clear();
			m_Lines.Clear();
			List<Line> layout = Layout(text, zeroWidth, size, extents.width);
			float step = size * lineSpacing;
			for (int li = 0; li < layout.Count; li++)
			{
				Line line = layout[li];
				float y = extents.yMax - li * step;
				float x = extents.xMin;
				m_Lines.Add(new UILineInfo { height = Mathf.CeilToInt(size) });
				int lineEnd = li + 1 < layout.Count ? layout[li + 1].start : text.Length;
				for (int i = line.start; i < lineEnd; i++)
				{
					float advance = Advance(text[i], zeroWidth[i], size);
					m_Characters.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = advance });
					x += advance;
				}
				if (li == layout.Count - 1)
				{
					m_Characters.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = 0f });
				}
			}
		}

		/// <summary>
		/// The width of the widest line when nothing wraps.
		/// </summary>
		internal static float PreferredWidth(string text, int fontSize)
		{
			text = text ?? string.Empty;
			return MaxWidth(Layout(text, ZeroWidthCharacters(text), fontSize, 0f));
		}

		internal static float PreferredHeight(string text, int fontSize, float lineSpacing, float wrapWidth)
		{
			text = text ?? string.Empty;
			return Layout(text, ZeroWidthCharacters(text), fontSize, wrapWidth).Count * fontSize * lineSpacing;
		}

		private static float MaxWidth(List<Line> lines)
		{
			float max = 0f;
			foreach (Line line in lines)
			{
				max = Mathf.Max(max, line.width);
			}
			return max;
		}

		private static float Advance(char c, bool zeroWidth, int size)
		{
			return zeroWidth || c == '\n' || c == '\r' ? 0f : size * AdvancePerFontSize;
		}

		/// <summary>
		/// Rich text tags take no room.
		/// </summary>
		private static bool[] ZeroWidthCharacters(string text)
		{
			bool[] zero = new bool[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] != '<')
				{
					continue;
				}
				int close = text.IndexOf('>', i);
				if (close > i && RichTextTag.IsMatch(text.Substring(i, close - i + 1)))
				{
					for (int j = i; j <= close; j++)
					{
						zero[j] = true;
					}
					i = close;
				}
			}
			return zero;
		}

		/// <summary>
		/// Splits the text into lines at line breaks and, when wrapWidth is positive, after the
		/// last space that keeps a line within it (or before the character that overflows).
		/// </summary>
		private static List<Line> Layout(string text, bool[] zeroWidth, int size, float wrapWidth)
		{
			List<Line> lines = new List<Line>();
			int start = 0;
			float width = 0f;
			int lastSpace = -1;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\n')
				{
					lines.Add(new Line { start = start, width = width });
					start = i + 1;
					width = 0f;
					lastSpace = -1;
					continue;
				}
				float advance = Advance(c, zeroWidth[i], size);
				if (wrapWidth > 0f && advance > 0f && width + advance > wrapWidth + 0.001f && i > start && c != ' ')
				{
					int breakAt = lastSpace >= start ? lastSpace + 1 : i;
					lines.Add(new Line { start = start, width = Width(text, zeroWidth, start, breakAt, size) });
					start = breakAt;
					width = Width(text, zeroWidth, start, i, size);
					lastSpace = -1;
				}
				if (c == ' ')
				{
					lastSpace = i;
				}
				width += advance;
			}
			lines.Add(new Line { start = start, width = width });
			return lines;
		}

		/// <summary>
		/// The width of the characters from start to end, leaving out trailing spaces.
		/// </summary>
		private static float Width(string text, bool[] zeroWidth, int start, int end, int size)
		{
			while (end > start && text[end - 1] == ' ')
			{
				end--;
			}
			float width = 0f;
			for (int i = start; i < end; i++)
			{
				width += Advance(text[i], zeroWidth[i], size);
			}
			return width;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		private int m_FontSize = 14;

		[SerializeField]
		private float m_LineSpacing = 1f;

		[SerializeField]
		private bool m_BestFit;

		[SerializeField]
		private int m_MaxSize = 40;

		private TextGenerator m_TextCache;

		private string m_GeneratedKey;

		/// <summary>
		/// Changing it rebuilds the mesh and the layout.
		/// </summary>
		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text))
					{
						return;
					}
					m_Text = string.Empty;
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		/// <summary>
		/// Best fit is off: the text keeps its font size.
		/// </summary>
		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
		}

		/// <summary>
		/// The layout of the current text in the current rect.
		/// </summary>
		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_TextCache == null)
				{
					m_TextCache = new TextGenerator();
				}
				Rect extents = rectTransform.rect;
				string key = m_Text + "\u0001" + extents.x.ToString("R") + "," + extents.y.ToString("R") + "," + extents.width.ToString("R") + "," + extents.height.ToString("R") + "\u0001" + m_FontSize + "\u0001" + m_LineSpacing;
				if (key != m_GeneratedKey)
				{
					m_TextCache.Populate(m_Text, extents, m_FontSize, m_LineSpacing);
					m_GeneratedKey = key;
				}
				return m_TextCache;
			}
		}

		/// <summary>
		/// The width of the text's longest line.
		/// </summary>
		public virtual float preferredWidth
		{
			get { return TextGenerator.PreferredWidth(m_Text, m_FontSize); }
		}

		/// <summary>
		/// The height of the text wrapped at the rect's width.
		/// </summary>
		public virtual float preferredHeight
		{
			get { return TextGenerator.PreferredHeight(m_Text, m_FontSize, m_LineSpacing, rectTransform.rect.width); }
		}

		/// <summary>
		/// A quad per visible character, in the text's colour.
		/// </summary>
		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
			TextGenerator generator = cachedTextGenerator;
			int size = generator.fontSizeUsedForBestFit;
			Color32 c = color;
			IList<UICharInfo> chars = generator.characters;
			for (int i = 0; i < chars.Count && i < m_Text.Length; i++)
			{
				UICharInfo info = chars[i];
				if (info.charWidth <= 0f || char.IsWhiteSpace(m_Text[i]))
				{
					continue;
				}
				float x0 = info.cursorPos.x;
				float x1 = x0 + info.charWidth;
				float y1 = info.cursorPos.y;
				float y0 = y1 - size;
				int start = toFill.currentVertCount;
				toFill.AddVert(new Vector3(x0, y0), c, new Vector2(0f, 0f));
				toFill.AddVert(new Vector3(x0, y1), c, new Vector2(0f, 1f));
				toFill.AddVert(new Vector3(x1, y1), c, new Vector2(1f, 1f));
				toFill.AddVert(new Vector3(x1, y0), c, new Vector2(1f, 0f));
				toFill.AddTriangle(start, start + 1, start + 2);
				toFill.AddTriangle(start + 2, start + 3, start);
			}
		}
	}
}
