// Stand-in for the engine's UI slider (UnityEngine.UI.Slider): a value clamped to its range.
// Nothing is drawn.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable
	{
		[SerializeField]
		private float m_MinValue;

		[SerializeField]
		private float m_MaxValue = 1f;

		[SerializeField]
		protected float m_Value;

		/// <summary>
		/// Setting it clamps it to the range.
		/// </summary>
		public virtual float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_Value = Mathf.Clamp(m_Value, m_MinValue, m_MaxValue);
		}
	}
}
