/*
 * Fades the attached canvas group in or out over 0.1 seconds of unscaled time, so fades still run
 * while time is paused. Show activates the object and fades from the current alpha to 1; Hide
 * stops blocking raycasts at once and fades to 0. Update advances the active fade, re-enables
 * raycast blocking once the target is above 0.8, and deactivates the object when a fade to 0 ends.
 */
using UnityEngine;

//sets the canvas group isn't visible, non-interactible
//also manages alpha to fade it in/out

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupUtil : MonoBehaviour
{
    CanvasGroup canvasGroup;

    const float fadeDuration = 0.1f;
    bool isSwitchingAlphaState;
    float startAlpha;
    float targetAlpha;
    float startFadeTime;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (!isSwitchingAlphaState)
        {
            return;
        }

        // Example: fading from alpha 0.4 to 1, after 0.05 seconds progress is 0.5 and alpha is
        // 0.7.
        float elapsedTime = Time.unscaledTime - startFadeTime;
        if (elapsedTime < fadeDuration)
        {
            float progress = elapsedTime / fadeDuration;
            float newAlpha = Mathf.Lerp(startAlpha, targetAlpha, progress);
            canvasGroup.alpha = newAlpha;
            if (targetAlpha > 0.8 && !canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = true;
            }
        }
        else
        {
            canvasGroup.alpha = targetAlpha;
            isSwitchingAlphaState = false;
            if (targetAlpha > 0.8 && !canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = true;
            }
            if (targetAlpha == 0f)
            {
                // Deactivating also stops Update, so this happens only once the fade to 0 has
                // finished.
                gameObject.SetActive(false);
            }
        }
    }

    public void Hide()
    {
        isSwitchingAlphaState = true;
        startAlpha = canvasGroup.alpha;
        targetAlpha = 0f;
        startFadeTime = Time.unscaledTime;

        canvasGroup.blocksRaycasts = false;
    }

    public void Show()
    {
        isSwitchingAlphaState = true;
        startAlpha = canvasGroup.alpha;
        targetAlpha = 1f;
        startFadeTime = Time.unscaledTime;

        // Activation is needed for Update to run the fade; a fade that starts from the current
        // alpha continues smoothly if a Hide was interrupted.
        gameObject.SetActive(true);
    }
}
