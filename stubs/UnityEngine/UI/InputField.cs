// Stand-in for the engine's UI input field (UnityEngine.UI.InputField): the text is shown in its
// text component, the placeholder while it is empty. There is no keyboard: the text is set by code.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField]
		protected Text m_TextComponent;

		[SerializeField]
		protected Graphic m_Placeholder;

		[SerializeField]
		protected string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				UpdateLabel();
			}
		}

		/// <summary>
		/// The text component shows the text; the placeholder shows while it is empty.
		/// </summary>
		protected void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}
	}
}
