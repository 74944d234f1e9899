/*
 * Screen that runs one prize-wheel spin, or closes itself when there is nothing to spin. Before it
 * appears, it hides the blink overlays, dequeues the next PrizeOption from RewardManager into the
 * wheel and marks itself ready. On appearing, it either starts a coroutine that waits for the
 * wheel to finish or pops right away. Every close goes through OnContinueClick, which refuses
 * while a spin is animating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TSGUI;

public sealed class PrizeWheelViewController : TSViewController {
	[SerializeField] PrizeWheelInteractionController prizeWheelInteractionController;
	[SerializeField] CanvasGroup prizeWheelCanvasGroup;
	[SerializeField] List<CanvasGroup> pieceBlinkCanvasGroups = new List<CanvasGroup>();

    Coroutine prizeWheelRoutine;

    /// <summary>
    /// True from PlayPrizeWheel until the wheel reports done; it stops OnContinueClick from popping
    /// mid-spin.
    /// </summary>
    bool isAnimating = false;

    /// <summary>
    /// Cleared in ViewWillAppear and set only when a queued option is loaded, so a stale value from
    /// an earlier showing isn't reused.
    /// </summary>
    bool isReadyToPlay = false;

    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);

        isReadyToPlay = false;
        this.prizeWheelCanvasGroup.blocksRaycasts = true;

        this.ResetPieceEffects();
        this.UpdateValues();
        // The highlight effect stays off while the wheel is shown and is restored after the view
        // disappears.
        PackHighlightEffect.SetHighlightEffect(false);
	}

    public override void ViewDidDisappear(bool animated) {
        base.ViewDidDisappear(animated);
       
        PackHighlightEffect.SetHighlightEffect(true);
    }

    void ResetPieceEffects() {
        for (int i = 0; i < this.pieceBlinkCanvasGroups.Count; i++) {
            this.pieceBlinkCanvasGroups[i].alpha = 0;
        }
    }

	public override void ViewDidAppear(bool animated) {
		base.ViewDidAppear(animated);

        if (isReadyToPlay) { 
            PlayPrizeWheel();
            UREvents.SetCurrentScreen("Prize Wheel");
        } else { 
            Debug.LogWarning("Something went wrong showing prizewheel! Skipping");
            OnContinueClick();
        }
	}

    void UpdateValues() {
        // With an empty queue nothing is loaded and isReadyToPlay stays false, so ViewDidAppear
        // skips the screen.
        if (SingleSceneSingleton<RewardManager>.Instance.PrizewheelRewardedIndexes.Count != 0) {
            PrizeOption prizeOption = SingleSceneSingleton<RewardManager>.Instance.PrizewheelRewardedIndexes.Dequeue();
            SingleSceneSingleton<RewardManager>.Instance.LastPrizeWheelIdentifer = prizeOption.PrizeWheelIdentifier;
            this.prizeWheelInteractionController.ResetWheel(prizeOption.PrizeWheelIdentifier, prizeOption.RewardedIndex);
            this.isReadyToPlay = true;
        }
    }

    #region Prize Wheel

    void PlayPrizeWheel() {
        isAnimating = true;
        // Any earlier wait routine is stopped, so only one polls the wheel at a time.
        if (prizeWheelRoutine != null) { StopCoroutine(prizeWheelRoutine); }
        prizeWheelRoutine = StartCoroutine(PrizeWheelRoutine());
    }

    IEnumerator PrizeWheelRoutine() {
        yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

        while (!prizeWheelInteractionController.IsDoneSpinning) {
            yield return null;
        }

        isAnimating = false;

        // Once the spin is done, the canvas group stops taking raycasts, so the wheel can't be
        // dragged again.
        prizeWheelCanvasGroup.blocksRaycasts = false;

    }
    #endregion

    #region back actions

    public override void Back() {
        OnContinueClick();
    }

    public void OnContinueClick() {
        this.isReadyToPlay = false;
        // Pops only when no spin is running and this view is on top of its navigation stack;
        // otherwise the call just clears isReadyToPlay.
        if (!this.isAnimating && NavigationController != null && NavigationController.LocalTopViewController == this) {
            NavigationController.PopViewController(true);
        }
    }


    #endregion

}
