using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down to a deadline held in Data as an absolute Time.unscaledTime value and shows the
/// whole seconds left. Once the deadline passes, it hides the countdown and disabled dummy and
/// shows the real close button.
/// </summary>
public class AppPromoTimerView : DataDrivenUI<float>
{
    [SerializeField]
    private Text countdownText;
    [SerializeField]
    private GameObject countdownContainer;
    [SerializeField]
    private GameObject closeButton ;
    [SerializeField]
    private GameObject disabledCloseButtonDummy ;

    public bool IsFinished
    {
        get
        {
            // Strictly past the deadline: at exactly zero remaining, the timer still counts as
            // running.
            return Data - Time.unscaledTime < 0;
        }
    }

    protected override void OnValueChanged_Data(float oldValue, float newValue)
    {
        UpdateButtonState();
    }

    private void Update()
    {
        float remainingTime = Data - Time.unscaledTime;
        remainingTime = Mathf.Max(0, remainingTime);
        // Rounds up, so 2.1 seconds left shows 3; the clamp above stops negative numbers.
        countdownText.text = Mathf.CeilToInt(remainingTime).ToString();

        UpdateButtonState();
    }

    private void UpdateButtonState()
    {
        bool active = IsFinished;
        closeButton.SetActive(active);
        disabledCloseButtonDummy.SetActive(!active);
        countdownContainer.SetActive(!active);
        countdownText.gameObject.SetActive(!active);
    }
}
