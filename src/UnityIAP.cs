/*
 * Exposes in-app purchasing through a singleton whose static members delegate to one
 * IAPProductManager instance. Start calls ReInitialize, which returns while the tutorial is active
 * or still due. Otherwise it runs a coroutine that waits for GameController.DataSheet and
 * PlayerData, creates the manager once, subscribes to its initialized event and initializes it.
 * The public isInitialized variable follows the manager's own flag through UpdateInitializedState.
 * Only one purchase runs at a time: the caller's callback is stored until the manager reports
 * back, then cleared before it is invoked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;

using Debug = UnityEngine.Debug;
using UnityEngine;

public sealed class UnityIAP : Singleton<UnityIAP>
{

	/// <summary>
	/// Set from the moment a purchase is handed to the manager until Callback_Purchase runs, and
	/// blocks any second purchase in that span.
	/// </summary>
	bool isPurchasing = false;
	public readonly EventVariable<UnityIAP, bool> isInitialized;
	

	Coroutine initializationRoutine;

	IAPProductManager products;
	/// <summary>
	/// Holds the callback of the one pending purchase, or null when none is pending.
	/// </summary>
	System.Action<TransactionResult> purchaseCallback;

	UnityIAP()
	{
		isInitialized = new EventVariable<UnityIAP, bool>(this, false);
	}

        public List<string> GetStoreProducts(bool includeFake)
        {
            return this.GetStoreProductsInternal(includeFake);
        }

        private List<string> GetStoreProductsInternal(bool includeFake)
        {
            List<string> products = this.products.GetProducts(includeFake);

            // Keeps only the manager's product ids that URIAPIds.IsStoreProduct accepts.
            return products.WhereSafeList(p => URIAPIds.IsStoreProduct(p));
        }

        public static bool IsPurchasing
	{
		get { return Instance.isPurchasing; }
	}

	public static string ActivePurchasingIAP
	{
		get;
		set;
	}

	public static bool IsInitialized
	{
		// Reports false instead of throwing when no instance exists yet.
		get { return Instance != null && Instance.isInitialized.value; }
	}

	public static System.Action OnVIPSubscriptionUpdated
	{
		// Before the manager exists, the getter returns null and the setter drops the assigned
		// handler.
		get
		{
			if (Instance == null || Instance.products == null)
				return null;
			return Instance.products.OnVIPSubscriptionUpdated;
		}
		set
		{
			if (Instance == null || Instance.products == null)
				return;
			Instance.products.OnVIPSubscriptionUpdated = value;
		}
	}

	public static bool CanMakePayments
	{
		get { return Instance != null && Instance.products != null && Instance.products.CanMakePayments; }
	}

	public static bool HasVIPSubscription
	{
		// Beta operating type or USA game type always gives false, whatever the manager reports.
		get { return Constants.OPERATING_TYPE != OperatingType.Beta && Constants.GAME_TYPE != GameType.USA && Instance != null && Instance.products != null && Instance.products.HasVIPSubscriptionIAP; }
	}

	void IAPProductManager_IsInitializedChange(bool oldValue, bool newValue)
	{
		UpdateInitializedState();
	}

	void UpdateInitializedState()
	{
		// Each failed check sets false, so the value is true only when the instance, the manager
		// and the manager's flag are all present and true.
		if (Instance == null)
		{
			isInitialized.value = false;
			return;
		}

		if (Instance.products == null)
		{
			isInitialized.value = false;
			return;
		}
		if(!Instance.products.isInitialized.value)
		{
			isInitialized.value = false;
			return;
		}
		isInitialized.value = true;
	}

	void Start()
	{
		ReInitialize();
	}

    public static void ForceSubscriptionCheck()
    {
        if (Instance == null)
            return;

        Instance.ForceSubscriptionCheckInternal();
    }

    public void ForceSubscriptionCheckInternal()
    {
        if (Instance.products == null)
            return;

        Instance.products.ForceSubscriptionChecking();
    }

	public static void Purchase(string iap, System.Action<TransactionResult> callback)
	{
		if (Instance == null)
		{
            callback(TransactionResult.NotInitialized);
            return;
		}
		Instance.PurchaseInternal(iap, callback);
	}

	void PurchaseInternal(string iap, System.Action<TransactionResult> callback)
	{
		// Checks run in a fixed order: no internet, no manager, payments not allowed, purchase
		// pending. The first match invokes the callback at once with that result.
		if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
		{
			callback(TransactionResult.NoInternet);
			return;
		}
		if (products == null)
		{
			callback(TransactionResult.NotInitialized);
			return;
		}

		if (!CanMakePayments)
		{
			callback(TransactionResult.PaymentDeclined);
			return;
		}
		if (isPurchasing)
		{
			callback(TransactionResult.ExistingPurchasePending);
			return;
		}

		isPurchasing = true;
		purchaseCallback = callback;

        products.Purchase(iap, Callback_Purchase);
	}

	void Callback_Purchase(TransactionResult transactionResult)
	{
		isPurchasing = false;
		// The flag and the stored callback are cleared before the invoke, so the callback can
		// start a new purchase without getting ExistingPurchasePending.
		var cachedCallback = purchaseCallback;
		purchaseCallback = null;
		cachedCallback(transactionResult);
	}

	public void ReInitialize()
	{
		// Tutorial is being played
		if (Tutorial.IsActive)
			return;

		// Tutorial is inactive but is yet to be played once 
		if (Tutorial.ShouldPlay)
			return;

		// Stops any earlier routine so that only one initialization waits at a time.
		if (initializationRoutine != null)
		{
			StopCoroutine(initializationRoutine);
			initializationRoutine = null;
		}

		initializationRoutine = StartCoroutine(InitializeRoutine());
	}

	IEnumerator InitializeRoutine()
	{
		while (GameController.DataSheet == null)
		{
			yield return null;
		}

		while (GameController.PlayerData == null)
		{
			yield return null;
		}

		// The manager and its event handler are created only once. Later runs only call Initialize
		// again, so the handler is never subscribed twice.
		if (products == null)
		{
			products = new IAPProductManager();
			products.isInitialized.onValueChange += IAPProductManager_IsInitializedChange;
		}

		products.Initialize();
		yield break;
	}

	public void RestorePurchases(System.Action<bool> callback)
	{
		// Reports false without contacting the store while the manager is missing or not yet
		// initialized.
		if (products == null || !products.isInitialized.value)
		{
			callback(false);
			return;
		}

        products.RestorePurchases(callback);
	}

    internal string GetSubscriptionExpirationDatesCheat()
    {
        if (products == null)
            ReInitialize();

        return products.GetSubscriptionExpirationDatesCheat();
    }

    public static void ShowErrorPopupForMessage(TransactionResult transactionResult)
    {
        Debug.LogError("UnityIAP::ShowErrorPopupForMessage: " + transactionResult);

        // UserCanceled shows no popup, and any result not listed falls through to the generic
        // error.
        switch (transactionResult)
        {
            case TransactionResult.ProductUnavailable:      PopupUtil.Show("iap_error_productunavailable");   break;
            case TransactionResult.PurchasingUnavailable:   PopupUtil.Show("iap_error_purchasingunavailable");break;
            case TransactionResult.SaveFailed:              PopupUtil.Show("iap_error_savefailed");           break;
            case TransactionResult.ExistingPurchasePending: PopupUtil.Show("iap_error_existingpurchasepending"); break;
            case TransactionResult.UserCanceled:            break;
            default:                                        PopupUtil.Show("error_generic");                    break;
        }
    }
}
