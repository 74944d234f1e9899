// Stand-in for the engine's UI mask (UnityEngine.UI.Mask): raycasts to the graphics below it count
// only inside its rect. Nothing is drawn, so nothing is clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		[SerializeField]
		private bool m_ShowMaskGraphic = true;

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		public bool showMaskGraphic
		{
			get { return m_ShowMaskGraphic; }
			set { m_ShowMaskGraphic = value; }
		}

		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		public virtual bool MaskEnabled()
		{
			return IsActive() && graphic != null;
		}

		/// <summary>
		/// True when the mask is off or the screen point (taken as the canvas's world space)
		/// falls inside its rect.
		/// </summary>
		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return true;
			}
			Vector3 local = rectTransform.InverseTransformPoint(new Vector3(sp.x, sp.y, 0f));
			Rect r = rectTransform.rect;
			return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
		}
	}
}
