// Stand-in for the text library (TMPro): TMP_Text and TextMeshProUGUI keep their text and settings; nothing is drawn.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		Left = 513,
		Center = 514,
		Right = 516,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028
	}

	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		LowerCase = 8,
		UpperCase = 16,
		SmallCaps = 32,
		Strikethrough = 64
	}

	public class TMP_FontAsset : ScriptableObject
	{
	}

	/// <summary>
	/// The text and its settings; the color is the Graphic's.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_text = string.Empty;

		[SerializeField]
		protected float m_fontSize = 36f;

		[SerializeField]
		protected TMP_FontAsset m_fontAsset;

		[SerializeField]
		protected FontStyles m_fontStyle = FontStyles.Normal;

		[SerializeField]
		protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

		[SerializeField]
		protected bool m_isRichText = true;

		[SerializeField]
		protected bool m_enableAutoSizing;

		[SerializeField]
		protected int m_maxVisibleCharacters = 99999;

		public virtual string text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				havePropertiesChanged = true;
			}
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set
			{
				m_fontSize = value;
				havePropertiesChanged = true;
			}
		}

		public TMP_FontAsset font
		{
			get { return m_fontAsset; }
			set { m_fontAsset = value; }
		}

		public FontStyles fontStyle
		{
			get { return m_fontStyle; }
			set { m_fontStyle = value; }
		}

		public TextAlignmentOptions alignment
		{
			get { return m_textAlignment; }
			set { m_textAlignment = value; }
		}

		public bool richText
		{
			get { return m_isRichText; }
			set { m_isRichText = value; }
		}

		public bool enableAutoSizing
		{
			get { return m_enableAutoSizing; }
			set { m_enableAutoSizing = value; }
		}

		public int maxVisibleCharacters
		{
			get { return m_maxVisibleCharacters; }
			set { m_maxVisibleCharacters = value; }
		}

		public bool havePropertiesChanged { get; set; }

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		/// <summary>
		/// Fills {0}, {1}, {2} with the numbers; {0:2} gives two decimals.
		/// </summary>
		public void SetText(string sourceText, float arg0)
		{
			SetText(sourceText, arg0, 0f, 0f);
		}

		public void SetText(string sourceText, float arg0, float arg1)
		{
			SetText(sourceText, arg0, arg1, 0f);
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2)
		{
			float[] args = { arg0, arg1, arg2 };
			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < sourceText.Length)
			{
				char c = sourceText[i];
				int close = c == '{' ? sourceText.IndexOf('}', i) : -1;
				if (close > i + 1)
				{
					string[] parts = sourceText.Substring(i + 1, close - i - 1).Split(':');
					int index;
					int decimals = 0;
					if (int.TryParse(parts[0], out index) && index >= 0 && index < 3 && (parts.Length == 1 || int.TryParse(parts[1], out decimals)))
					{
						result.Append(args[index].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
						i = close + 1;
						continue;
					}
				}
				result.Append(c);
				i++;
			}
			text = result.ToString();
		}

		/// <summary>
		/// The text without its rich text tags (when rich text is on).
		/// </summary>
		public string GetParsedText()
		{
			if (string.IsNullOrEmpty(m_text) || !m_isRichText)
			{
				return m_text ?? string.Empty;
			}
			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < m_text.Length)
			{
				if (m_text[i] == '<')
				{
					int close = m_text.IndexOf('>', i);
					if (close > i)
					{
						i = close + 1;
						continue;
					}
				}
				result.Append(m_text[i]);
				i++;
			}
			return result.ToString();
		}

		/// <summary>
		/// Nothing is laid out or drawn; the changes count as applied.
		/// </summary>
		public void ForceMeshUpdate()
		{
			havePropertiesChanged = false;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
