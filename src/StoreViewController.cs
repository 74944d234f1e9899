/*
 * Screen controller for the currency store. While visible it shows the store tab bar and turns tab
 * changes into snaps in StoreTableViewHandler. It also owns the back action shown by
 * PlayerStatsViewController. It shows or hides the purchasing overlay for cells and opens the
 * offerwall. Back is blocked while a purchase is running, and the instant-buy popup is closed
 * before the view is popped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TSGUI;
using Opencoding.CommandHandlerSystem;

public sealed class StoreViewController : TSViewController
{
	#region InspectorVariables

	[SerializeField] private StoreTableViewHandler tableViewHandler;
	[SerializeField] private TabBarMenuHandler storeTabBar;
    [SerializeField] private Image imagePurchasingOverlay;
    [SerializeField] private TapjoyOfferwallHandler tapjoyOfferwallView;

	#endregion
	
	#region Member Variables
	
	//Action to assigned to external back button
	private Action externalBackButtonAction;
	
	#endregion

	#region Computed Properties
	
	private PlayerData PlayerData									{ get { return GameController.PlayerData; } }
	private ParsedDataSheet DataSheet								{ get { return GameController.DataSheet; } }
	#endregion

	#region TSViewController methods
	
	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		
		//enable store tab bar
		storeTabBar.gameObject.SetActive(true);
		
		// Removed in ViewWillDisappear, keeping one handler per appearance.
		storeTabBar.onTabBarSelectionChanged += StoreTabBar_onTabBarSelectionChanged;
		
		//Add eventhandler to back button
		if(externalBackButtonAction == null)
		{
			externalBackButtonAction = OnExternalBackButtonClick;
		}
		PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
	}

	private void StoreTabBar_onTabBarSelectionChanged(int index)
	{
		// The tab index is passed straight through as the cell type: 0 diamonds, 1 gold, 3 pack.
		this.tableViewHandler.SnapToCellType(index, false);
	}

	public override void ViewWillDisappear(bool animated)
	{
		// Clears the shared back action only if no other screen has replaced it.
		if(PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
		{
			PlayerStatsViewController.CurrentBackAction = null;
		}
		
		storeTabBar.gameObject.SetActive(false);
		
		storeTabBar.onTabBarSelectionChanged -= StoreTabBar_onTabBarSelectionChanged;
		
		base.ViewWillDisappear(animated);
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		
		//analytics
		UREvents.SetCurrentScreen("Currency Store");
	}

	private void OnExternalBackButtonClick()
	{
		NavigationController.PopViewController(true);
	}
	
	#endregion

	#region Public methods

	public void SetAutoNavigateTo(int type)
	{
		this.tableViewHandler.SetAutoNavigateTo(type);
	}

	/// <summary>
	/// Snaps instantly by default, unlike tab changes, which animate.
	/// </summary>
	public void NavigateTo(int type, bool instant = true)
	{
		this.tableViewHandler.SnapToCellType(type, instant);
	}

	public void ShowPurchasingOverlay()
	{
		imagePurchasingOverlay.gameObject.SetActive(true);
	}

	public void HidePurchasingOverlay()
	{
		imagePurchasingOverlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Back steps in priority order. It does nothing while the purchasing overlay is up. It closes
	/// the instant-buy popup if it is showing. Only otherwise does it use the default back.
	/// </summary>
	public override void Back()
	{
		//block if the overlay is active
		if(imagePurchasingOverlay.gameObject.activeSelf)
		{
			return;
		}

		//the instant diamond popup can be hidden when it's showing
		IAPInstantBuyCurrencyPopupView instantBuyView = null;
		instantBuyView = tableViewHandler.instantBuyDiamondsPopupView;
		if(instantBuyView.IsShowing)
		{
			instantBuyView.Hide();
			return;
		}

		//default back call
		base.Back();
	}

    public void ShowOfferwall()
    {
        tapjoyOfferwallView.RequestAndOpenOfferwall ("Offer Wall Button ( Store Screen )");
    }

	#endregion
}
