/*
 * Buy button view driven by a ProductPriceButtonData. Assigning data hooks the button to
 * UnityIAP's initialized flag, so the price label shows a localized buy label while that flag is
 * false. SetIAPKey shows the price label and hides the video group, except for a fixed set of
 * product keys that swap to the video group. Pressing the button runs the data's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductPriceButton : DataDrivenUI<ProductPriceButtonData> {
	private const string BUY_LOCALIZATION_KEY = "common_buy_btn";

	[SerializeField] Text oldPriceText;
	[SerializeField] Text newPriceText;
	[SerializeField] GameObject VideoGroup;

	/// <summary>
	/// Unhooks the handler for the outgoing data and hooks it for the incoming data, so a null new
	/// value leaves the button unsubscribed.
	/// </summary>
	protected override void OnValueChanged_Data(ProductPriceButtonData oldValue, ProductPriceButtonData newValue)
	{
		if (oldValue != null) {
			UnityIAP.Instance.isInitialized.onValueChange -= OnValueChanged_UnityIAP_Initialized;
		}
		if (newValue != null) {
			UnityIAP.Instance.isInitialized.onValueChangeImmediate += OnValueChanged_UnityIAP_Initialized;
		}
	}

	private void OnValueChanged_UnityIAP_Initialized(bool oldValue, bool newValue)
	{
        Debug.Log("my专属log------------------OnValueChanged_UnityIAP_Initialized");
		if (newValue) {
			SetFieldsInitialized();
		} else {
			SetFieldsNotInitialized();
		}
	}

	private void SetFieldsNotInitialized()
	{
		newPriceText.text = TSLocalization.GetTranslation(BUY_LOCALIZATION_KEY, true);
	}

	private void SetFieldsInitialized()
	{
		if (Data.containsOldPrice) {
		}
	}

	/// <summary>
	/// The old price label is hidden at start and again each time the object is re-enabled.
	/// </summary>
	void Start()
	{
		if (oldPriceText) {
			oldPriceText.gameObject.SetActive (false);
		}
	}
	void OnEnable()
	{
		if (oldPriceText) {
			oldPriceText.gameObject.SetActive (false);
		}
	}

    private string m_CurrentIAPKey = string.Empty;
	public void OnPress_BuyButton()
	{
		// Data must be assigned before a press, since the callback comes from it.
		this.Data.buttonPressCallback();
	}
	public void SetIAPKey(string iapKey)
	{
		m_CurrentIAPKey = iapKey;
		// Defaults for any key are price label on and video group off; the cases below reverse
		// both.
		newPriceText.gameObject.SetActive (true);
		if (VideoGroup) {
            VideoGroup.SetActive (false);
        }


        
		// Six listed product keys show the video group instead of a price, and any other key keeps
		// the defaults.
		switch (m_CurrentIAPKey) {
		case "com.thrillrush.unicorn":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
          VideoGroup.SetActive (true);
      }
                break;
            case "com.thrillrush.robot":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
             VideoGroup.SetActive (true);
         }
                break;
            case "com.thrillrush.neonpack":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
             VideoGroup.SetActive (true);
         }
                break;
		case "com.thrillrush.pink":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
              VideoGroup.SetActive (true);
          }
			break;
		case "com.thrillrush.usapack":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
              VideoGroup.SetActive (true);
          }
			break;
		case "com.thrillrush.lights":
			newPriceText.gameObject.SetActive (false);
			if (VideoGroup) {
              VideoGroup.SetActive (true);
          }
			break;
        }
	}
}
