// Stand-in for the engine's UI mesh effects (UnityEngine.UI.BaseMeshEffect): an effect rewrites its
// graphic's mesh when the graphic is rebuilt.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		private Graphic m_Graphic;

		/// <summary>
		/// The graphic on the same object.
		/// </summary>
		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}
}
