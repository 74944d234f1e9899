/*
 * Popup selling the weekly VIP subscription. It may show only outside the USA game type, on iOS,
 * and when remote settings allow VIP. On appearing it closes itself if there is no internet or VIP
 * is already owned. Otherwise it turns off pack highlights and starts its looping effects. A
 * purchase shows the overlay and calls UnityIAP. The callback records VIP, saves, forces a
 * subscription check and relocks world nodes on success, or shows an error. The callback closes
 * the popup either way.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionPopupViewController : PopupViewController
{
	#region Constants

	private const string SELRINEX_PRIVACY_POLICY = "http://www.selrinex.example/mobile-apps-privacy-policy/";
	private const string SELRINEX_TERMS_OF_SERVICE = "http://www.selrinex.example/terms-of-use/";

	private const string ACTION_FREE_WEEKLY = "Free/Weekly Button Click";
	private const string ACTION_CLOSE = "Close Button Click";
	/// <summary>
	/// Formatted with PURCHASE_CALLBACK_WEEKLY to give "Purchased Subscription: Free/Weekly".
	/// </summary>
	private const string ACTION_SUBSCRIPTION_PURCHASED = "Purchased Subscription: {0}";
	private const string PURCHASE_CALLBACK_WEEKLY = "Free/Weekly";
	private const string PURCHASE_CALLBACK_ERROR = "OnPurchaseCallback: {0}";
	private const string SUBSCRIPTION_TERMS = "subscription_terms_2_android_txt";

	#endregion

	#region InspectorVariables

	[Header("Looping EffectGroups")]
	[SerializeField] private TSEffectsGroup[] loopingEffectsToStart;
	[Header("Parent Gameobjects")]
	[SerializeField]
	private GameObject purchasingOverlayGameObject;
	[Header("Images")]
	[SerializeField]
	private Image leftImage;
	[SerializeField]
	private Image rightImage;
	[Header("Text")]
	[SerializeField]
	private UnityEngine.UI.Text termsText;
	[SerializeField]
	private UnityEngine.UI.Text weeklyPriceText;

	#endregion

	#region Computed Properties
	
	private PlayerData PlayerData										{ get { return GameController.PlayerData; } }
	
	#endregion
	
	#region PopupViewController methods
	
	public override bool IsAllowedToShow 
	{ 
		get 
		{ 
			return Constants.GAME_TYPE != GameType.USA && Constants.OPERATING_TYPE == OperatingType.IOS && RemoteSettingsUtil.ShouldShowVIP;
		}
	}

	#endregion

	#region Unity methods

	protected override void Awake()
	{
		base.Awake();

		// Unsubscribed in OnDestroy.
		Singleton<TSLocalization>.Instance.OnLocalizationUpdated += UpdatePrices;
	}

	private void OnDestroy()
	{
		// Checks that the localization singleton still exists before unsubscribing.
		if(Singleton<TSLocalization>.Instance != null) 
		{
			Singleton<TSLocalization>.Instance.OnLocalizationUpdated -= UpdatePrices;
		}
	}

	private IEnumerator Start()
	{
		//wait for IAP to be initialized
		while(UnityIAP.IsInitialized == false || Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return null;
		}

		this.UpdatePrices();
	}

	#endregion

	#region TSViewController methods

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);	
	}
	
	public override void ViewWillDisappear (bool animated)
	{
		base.ViewWillDisappear (animated);

		// Turns pack highlights back on after ViewDidAppear turned them off.
		PackHighlightEffect.SetHighlightEffect (true);
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.OnClose();
			PopupUtil.Show("error_nointernet");
			return;
		}

		if (this.PlayerData.HasVIPSubscription == true)
		{
			//VIP purchased externally, close popup
			OnClose();
			return;
		}

		PackHighlightEffect.SetHighlightEffect (false);

		for (int i = 0; i < this.loopingEffectsToStart.Length; ++i)
		{
			this.loopingEffectsToStart[i].Play(true);
		}
	}

	#endregion

	#region Private methods

	private void UpdatePrices()
	{
	}

	/// <summary>
	/// Hides the overlay first so it clears on both success and failure.
	/// </summary>
	private void Callback_IAPPurchase(TransactionResult transactionResult)
	{
        this.purchasingOverlayGameObject.SetActive(false);

		if (transactionResult == TransactionResult.Succesfull)
		{
			//purchase succeeded, save data
			this.PlayerData.vipVersion = VIPVersionHelper.VIPVersionToInt(VIPVersion.IAP_RIDES_AND_WORLDS);
			GameController.Instance.SavePlayerData();

			UnityIAP.ForceSubscriptionCheck();

			//restore locked RidesNode
			if(SingleSceneSingleton<WorldController>.Exists)
			{
				SingleSceneSingleton<WorldController>.Instance.CheckIfAllNodesNeedToBeLocked();
			}

			//analytics
			string convertedRideName = string.Format(ACTION_SUBSCRIPTION_PURCHASED, PURCHASE_CALLBACK_WEEKLY);
			UREvents.TrackClickedSubscriptionPopup(convertedRideName);
		}
		else
		{
			UnityIAP.ShowErrorPopupForMessage(transactionResult);
		}
		OnClose();
	}
	
	#endregion
	
	#region Button callbacks
	
	public void OnPress_Close()
	{
		//analytics
		UREvents.TrackClickedSubscriptionPopup(ACTION_CLOSE);
		
		OnClose();
	}

	public void OnPress_WeeklySubscription()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.OnClose();
			PopupUtil.Show("error_nointernet");
			return;
		}
		
		// When IAP is not ready or payments are disabled, it returns without showing the overlay
		// or any message.
		if (UnityIAP.IsInitialized == false || UnityIAP.CanMakePayments == false)
		{
			return;
		}
		
        purchasingOverlayGameObject.SetActive(true);

		//analytics
		UREvents.TrackClickedSubscriptionPopup(ACTION_FREE_WEEKLY);

		//purchase
		UnityIAP.Purchase(URIAPIds.SubscriptionWeekly, Callback_IAPPurchase);

	}

	public void OnPress_PrivacyPolicyText()
	{
		Application.OpenURL(SELRINEX_PRIVACY_POLICY);
	}
	
	public void OnPress_TermsPolicyText()
	{
		Application.OpenURL(SELRINEX_TERMS_OF_SERVICE);
	}

	#endregion
}
