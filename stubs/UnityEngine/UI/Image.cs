// Stand-in for the engine's UI images (UnityEngine.UI.Image, RawImage): the sprite or texture and
// the fill amount are kept, and the mesh is the rect's quad. Nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;

		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
				{
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		/// <summary>
		/// The share (0..1) of a filled image that is shown.
		/// </summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (m_FillAmount == clamped)
				{
					return;
				}
				m_FillAmount = clamped;
				SetVerticesDirty();
			}
		}

		/// <summary>
		/// Pins the anchors together so that sizeDelta is the rect's size. The sprite's pixel
		/// size is not read, so the rect keeps its current size.
		/// </summary>
		public void SetNativeSize()
		{
			if (m_Sprite == null)
			{
				return;
			}
			RectTransform rt = rectTransform;
			Vector2 size = rt.rect.size;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = size;
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
				{
					return;
				}
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}
	}
}
