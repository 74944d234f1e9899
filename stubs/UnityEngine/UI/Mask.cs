// Stand-in for the engine's UI mask (UnityEngine.UI.Mask): raycasts to the graphics below it count
// only inside its rect. Nothing is drawn, so nothing is clipped.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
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
