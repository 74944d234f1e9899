/*
 * Hosts one tab of the level creator screen, where a shared tab bar switches between four sibling
 * controllers (top rated, new, download, create) by popping this one and pushing the chosen one.
 * Each instance knows its own tab through levelCreatorType, selects it on the tab bar when
 * appearing, and listens for tab changes only while visible. A flag decides on exit whether the
 * tab bar is hidden: it stays up when moving to a sibling tab and is hidden for any other exit.
 * The controller also installs a back action, redirects to character or ride selection when
 * PlayerData asks for it, and pushes ride or world selection on request.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TSGUI;

public class LevelCreatorViewController : TSViewController
{
    /// <summary>
    /// Member order matters: each value's integer equals its tab index, since ViewWillAppear
    /// selects (int)levelCreatorType and the tab change handler compares and switches on those
    /// integers.
    /// </summary>
    public enum LevelCreatorType
    {
        TopRated,
        New,
        Download,
        Create
    }

    #region Inspector

    [SerializeField]
    public LevelCreatorType levelCreatorType = LevelCreatorType.TopRated;

    [Header("Tab Level Creators")]
    [SerializeField] private TSViewController levelCreatorTopRatedViewController;
    [SerializeField] private TSViewController levelCreatorNewViewController;
    [SerializeField] private TSViewController levelCreatorDownloadViewController;
    [SerializeField] private TSViewController levelCreatorCreateViewController;

    [Header("Navigation")]
    [SerializeField] private SelectionViewController selectionViewController;
    [SerializeField] private SelectWorldViewController selectWorldViewController;

    [Header("Tab Bar")]
    [SerializeField]
    private TabBarMenuHandler tabBarMenuHandler;

    /// <summary>
    /// Deactivated each time the view appears; nothing here turns them back on.
    /// </summary>
    [SerializeField]
    private List<GameObject> controllerTableIcons = new List<GameObject>();

    #endregion Inspector

    #region Public

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    #endregion Public

    #region Private

    /// <summary>
    /// True while any exit from this view should hide the tab bar; it is set on each appearance and
    /// cleared only when a sibling tab is picked, so the tab bar stays up through tab switches.
    /// </summary>
    private bool transitioningOutOfCreator = false;
    /// <summary>
    /// Created once and reused, so ViewWillDisappear can compare it by reference with
    /// PlayerStatsViewController.CurrentBackAction and clear that only if no other view has
    /// replaced it.
    /// </summary>
    private Action externalBackButtonAction = null;
    private LCTopRatedTableViewHandler topRatedTableViewHandler = null;
    private LCNewTableViewHandler newTableViewHandler = null;

    #endregion Private

    #region Unity

    /// <summary>
    /// Either handler may be absent from this object; the later calls check for null.
    /// </summary>
    private void Awake()
    {
        topRatedTableViewHandler = GetComponent<LCTopRatedTableViewHandler>();
        newTableViewHandler = GetComponent<LCNewTableViewHandler>();
    }

    /// <summary>
    /// Called when view will appear and is followed by a call to ViewDidAppear.
    /// </summary>
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        for (int i = 0; i < controllerTableIcons.Count; i++)
        {
            controllerTableIcons[i].SetActive(false);
        }

        UpdateUserValues();

        // Set before the tab bar selection so that, if Select reports the current tab, the handler
        // returns early and leaves the flag true.
        transitioningOutOfCreator = true;

        tabBarMenuHandler.gameObject.SetActive(true);
        // Subscribed here and removed in ViewWillDisappear, so only the visible tab controller
        // reacts to tab changes.
        tabBarMenuHandler.onTabBarSelectionChanged += TabBarMenuHandler_onTabBarSelectionChanged;
        tabBarMenuHandler.Select((int)levelCreatorType);

        if (externalBackButtonAction == null)
        {
            externalBackButtonAction = OnExternalBackButtonClick;
        }

        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
    }

    /// <summary>
    /// Called when view did appear.
    /// </summary>
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        
        // A one-shot redirect request: the token is reset to None before pushing, so the jump
        // happens once. The create tab opens selection for the editor's own level, and every other
        // tab opens it for user-created levels. The push is not animated, and this view's canvas
        // group, if any, is set fully opaque.
        if (PlayerData.navigateToTokenTwo == NavigateToType.Select_Character)
        {
            PlayerData.navigateToTokenTwo = NavigateToType.None;

            LevelSelectionType levelSelectionType = levelCreatorType == LevelCreatorType.Create ? LevelSelectionType.LevelEditorCreate : LevelSelectionType.UserCreated;
            selectionViewController.SetSelection(levelSelectionType, SelectionType.Character);
            NavigationController.PushViewController(selectionViewController, false);
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
        }
        else if (PlayerData.navigateToTokenTwo == NavigateToType.Select_Ride)
        {
            PlayerData.navigateToTokenTwo = NavigateToType.None;

            LevelSelectionType levelSelectionType = levelCreatorType == LevelCreatorType.Create ? LevelSelectionType.LevelEditorCreate : LevelSelectionType.UserCreated;
            selectionViewController.SetSelection(levelSelectionType, SelectionType.Ride);
            NavigationController.PushViewController(selectionViewController, false);
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
        }

        UREvents.SetCurrentScreen("Level Creator");
    }

    private void TabBarMenuHandler_onTabBarSelectionChanged(int index)
    {
        if (NavigationController == null)
        {
            return;
        }

        // Reselecting the tab already shown does nothing.
        if (index == (int)levelCreatorType)
        {
            return;
        }

        // Cleared so ViewWillDisappear keeps the tab bar visible for the sibling controller being
        // pushed. Any index outside the enum falls to the default case and opens the top rated
        // tab.
        transitioningOutOfCreator = false;
        switch (index)
        {
            default:
            case (int)LevelCreatorType.TopRated:
                NavigationController.PopAndPushViewController(levelCreatorTopRatedViewController, true);
                break;
            case (int)LevelCreatorType.New:
                NavigationController.PopAndPushViewController(levelCreatorNewViewController, true);
                break;
            case (int)LevelCreatorType.Download:
                NavigationController.PopAndPushViewController(levelCreatorDownloadViewController, true);
                break;
            case (int)LevelCreatorType.Create:
                NavigationController.PopAndPushViewController(levelCreatorCreateViewController, true);
                break;
        }
    }

    /// <summary>
    /// Called when view will disappear and is followed by a call to ViewDidDisappear.
    /// </summary>
    public override void ViewWillDisappear(bool animated)
    {
        if (transitioningOutOfCreator)
        {
            tabBarMenuHandler.gameObject.SetActive(false);
        }
        tabBarMenuHandler.onTabBarSelectionChanged -= TabBarMenuHandler_onTabBarSelectionChanged;

        // Clears the back action only if it is still the one this controller installed.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        if (topRatedTableViewHandler != null)
        {
            topRatedTableViewHandler.OnViewWillDisappear();
        }

        if (newTableViewHandler != null)
        {
            newTableViewHandler.OnViewWillDisappear();
        }

        base.ViewWillDisappear(animated);
    }

    #endregion Unity

    #region UI functions

    public void ContinueToRideSelect(LevelSelectionType type)
    {
        // The world index is derived from the selected local track name and stored even when the
        // push below is skipped during a transition.
        PlayerData.SelectedWorldIndex = (ObscuredInt)Track.GetWorldIndexForLocalTrack(PlayerData.selectedLocalTrackName);

        // Pushes are refused while the navigation controller is mid-transition, so a second tap
        // cannot stack another view.
        if (NavigationController != null && !NavigationController.IsInTransition)
        {
            selectionViewController.SetSelection(type, SelectionType.Ride);
            NavigationController.PushViewController(selectionViewController, true);
        }
    }

    public void ContinueToWorldSelect()
    {
        if (NavigationController != null && !NavigationController.IsInTransition)
        {
            NavigationController.PushViewController(selectWorldViewController, true);
        }
    }

    #endregion UI functions

    #region Private functions

    private void UpdateUserValues()
    {
    }

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    #endregion Private functions
}
