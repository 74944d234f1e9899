/*
 * Top-bar view that shows gold, diamonds and player level, opens the store, and runs the back
 * button. On enable it waits for the data sheet and player data, subscribes to the level and
 * currency events, and raises both at once to fill the labels. It then waits for the static
 * CanPlayTransition flag, plays the in-transition, and clears the flag. Show and hide requests run
 * as coroutines that wait for the opposite transition to finish, so the two never overlap.
 */
using UnityEngine;
using System.Collections;
using System;
using TSGUI;
using UnityEngine.UI;

public class PlayerStatsViewController : TSViewController
{
    /// <summary>
    /// Set by whichever screen owns the current back behaviour; the back button invokes it.
    /// </summary>
    public static Action CurrentBackAction = null;
    /// <summary>
    /// One-shot permission: OnEnableCoroutine waits for it, plays one transition, and resets it to
    /// false.
    /// </summary>
    public static bool CanPlayTransition = false;

    [SerializeField]
    TSNavigationController navController = null;

    [SerializeField]
    StoreViewController storeViewController = null;

    [SerializeField]
    Text textGoldAmount = null;
    [SerializeField]
    GameObject addGoldButtonObj = null;

    [SerializeField]
    Text textDiamondAmount = null;
    [SerializeField]
    GameObject addDiamondButtonObj = null;

    [SerializeField]
    Text textLevelNumber = null;
    [SerializeField]
    Image progressBarFiller = null;

    [SerializeField]
    TSEffectsGroup buttonBackInEffect = null;

    [SerializeField]
    TSEffectsGroup buttonBackOutEffect = null;

    [SerializeField]
    CanvasGroup buttonBack = null;

    [SerializeField]
    PackContentDisplay packContentsDisplay = null;

	#pragma warning disable 414
    bool shouldShowButtonBack = false;
	#pragma warning restore 414

    [SerializeField]
    GameObject statsParentObj = null;

    /// <summary>
    /// The latest show or hide request. The hide routine deactivates the stats only if this is
    /// still false after its transition, so a show that arrives mid-hide keeps them visible.
    /// </summary>
    bool shouldShowStats = false;

    /// <summary>
    /// Each stays non-null while its transition coroutine runs, so the opposite routine can wait.
    /// </summary>
    Coroutine inTransitionCoroutine = null;
    Coroutine outTransitionCoroutine = null;

    ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    void OnEnable()
    {
        StartCoroutine(OnEnableCoroutine());
    }

    IEnumerator OnEnableCoroutine()
    {

        // Polls once per frame until both data sources exist. Subscriptions come after this, and
        // OnDisable removing handlers that were never added does nothing.
        while (DataSheet == null || PlayerData == null)
        {
            yield return null;
        }

        PlayerExperienceModel.onUserLevelDataUpdated += this.UpdateUserLevelValues;
        PlayerCurrencyModel.onUserCurrencyDataUpdated += this.UpdateUserCurrencyDataValues;
        // A VIP change re-raises the level event, which refreshes the level labels.
        UnityIAP.OnVIPSubscriptionUpdated += PlayerData.Experience.RaiseUpdateUserLevelEventManually;
        PlayerData.Experience.RaiseUpdateUserLevelEventManually();
        PlayerData.Currencies.RaiseUpdateCurrencyEventManually();

        // On Android with subscription-only remote settings, both currency add buttons are hidden.
        if (Constants.GAME_TYPE == MobileGameType.Android)
        {
            if (RemoteSettingsUtil.ShouldShowSubscriptionOnly == true)
            {
                HideGoldAddButton();
                HideDiamondAddButton();
            }
        }

        while (CanPlayTransition == false)
        {
            yield return null;
        }

        StartTransitionIn();

        CanPlayTransition = false;
    }

    public void ShowPlayerStats()
    {
        // Unity can't start coroutines on an inactive object, so the request is dropped.
        if (!gameObject.activeSelf)
        {
            return;
        }

        this.shouldShowStats = true;
        StartCoroutine(ShowPlayerStatsRoutine());
    }

    IEnumerator ShowPlayerStatsRoutine()
    {
        if (statsParentObj != null)
        {
            statsParentObj.SetActive(true);
        }

        yield return null; // Wait a frame so OnEnable can run.

        // Waits for a running hide to finish before the in-transition starts.
        while (this.outTransitionCoroutine != null)
        {
            yield return null;
        }

        this.inTransitionCoroutine = StartTransitionIn();
        yield return this.inTransitionCoroutine;
        this.inTransitionCoroutine = null;
    }

    public void HidePlayerStats()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        this.shouldShowStats = false;
        StartCoroutine(HidePlayerStatsRoutine());
    }

    IEnumerator HidePlayerStatsRoutine()
    {
        // Waits for a running show to finish before the out-transition starts.
        while (this.inTransitionCoroutine != null)
        {
            yield return null;
        }

        this.outTransitionCoroutine = StartTransitionOut();
        yield return this.outTransitionCoroutine;
        this.outTransitionCoroutine = null;

        if (this.shouldShowStats == false && statsParentObj != null)
        {
            statsParentObj.SetActive(false);
        }
    }


    void UpdateUserLevelValues(int playerLevel, float nextLevelProgress)
    {
        textLevelNumber.text = playerLevel.ToString();

        progressBarFiller.fillAmount = FillAmountUtil.OffsetFillAmount(nextLevelProgress, (1.0f - 0.132f));
    }

    void UpdateUserCurrencyDataValues(int playerGold, int playerDiamonds)
    {
        textGoldAmount.text = playerGold.ToString();
        textDiamondAmount.text = playerDiamonds.ToString();
    }

    void OnDisable()
    {
        PlayerExperienceModel.onUserLevelDataUpdated -= this.UpdateUserLevelValues;
        PlayerCurrencyModel.onUserCurrencyDataUpdated -= this.UpdateUserCurrencyDataValues;

        // PlayerData can be null if the object is disabled before the data loads.
        if (PlayerData != null)
        {
        UnityIAP.OnVIPSubscriptionUpdated -= PlayerData.Experience.RaiseUpdateUserLevelEventManually;
        }
    }

    /// <summary>
    /// Ignored while the navigation controller is mid-transition. If the store is not on top, it is
    /// pushed with a tab to open automatically; otherwise it switches tab in place.
    /// </summary>
    void GoToStore(int navigateToType)
    {
        if (navController.IsInTransition)
        {
            return;
        }

        packContentsDisplay.isVisible.value = false;
        if (navController.LocalTopViewController != storeViewController)
        {
            storeViewController.SetAutoNavigateTo(navigateToType);
            navController.PushViewController(storeViewController, true);
        }
        else
        {
            storeViewController.NavigateTo(navigateToType, false);
        }
    }

    // GOLD :
    public void OnGoldAddButtonClick()
    {
        // The store can't be opened while the tutorial is active.
        if (Tutorial.IsActive == true)
        {
            return;
        }

        GoToStore((int)StoreSwitchGroup.SwitchGroup.Gold);
    }

    void HideGoldAddButton()
    {
        addGoldButtonObj.SetActive(false);
    }

    // DIAMONDS :
    public void OnDiamondAddButtonClick()
    {
        if (Tutorial.IsActive == true)
        {
            return;
        }

        GoToStore((int)StoreSwitchGroup.SwitchGroup.Diamond);
    }

    void HideDiamondAddButton()
    {
        addDiamondButtonObj.SetActive(false);
    }

    // BUTTON BACK :
    public void OnButtonBackClick()
    {
        // The back button is ignored while the tutorial is active.
        if (Tutorial.IsActive == true)
        {
            return;
        }

        if (CurrentBackAction != null)
        {
            CurrentBackAction.Invoke();
        }
    }

    public void HideBackButton()
    {
        // Both effects are reset first, so a half-played show tween can't fight the hide tween.
        this.buttonBackInEffect.ResetTweensManual();
        this.buttonBackOutEffect.ResetTweensManual();

        this.buttonBackOutEffect.Play();

        // Stops clicks at once and serves as the visibility state that IsShowingBackButton reads.
        this.buttonBack.blocksRaycasts = false;
        Debug.Log("HIDING!!");
    }

    public void ShowBackButton()
    {
        this.buttonBackOutEffect.ResetTweensManual();
        this.buttonBackInEffect.ResetTweensManual();

        this.buttonBackInEffect.Play();

        this.buttonBack.blocksRaycasts = true;
        Debug.Log("SHOWING!!");
    }

    public bool IsShowingBackButton()
    {
        // Reflects the raycast flag, which changes immediately, not when the tween finishes.
        return this.buttonBack.blocksRaycasts;
    }
}
