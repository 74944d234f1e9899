/*
 * SetState fully shows or fully hides a canvas group in one step, setting alpha, interactivity and
 * raycast blocking together without a fade.
 */
using UnityEngine;

public static class CanvasGroupExtensions
{
    public static void SetState(this CanvasGroup canvasGroup, bool enabled)
    {
        if (enabled)
        {
            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
