using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class IAPStoreView : MonoBehaviour
{

    [Header("Settings")]
    [SerializeField]
    private bool disableWhenTimerIsOver;
    [SerializeField]
    private bool buyOnlyOncePerGameversion;

    [Header("Effects")]
    [SerializeField]
    private List<TSEffectsGroup> inEffects;
    [SerializeField]
    private List<TSEffectsGroup> outEffects;

    [Header("Buttons")]
    [SerializeField]
    private StoreTableViewCell.PurchaseButton purchaseButtonNormal;
    [SerializeField]
    private StoreTableViewCell.PurchaseButton purchaseButtonSale;

    [Header("Misc objects")]
    [SerializeField]
    private Image mainImage;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private GameObject objectPurchasingOverlay;
    [SerializeField]
    private StoreIcons storeIcons;

    [SerializeField]
    GameObject m_VideoGroup;


    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    private string iap;
    private string originLocation;
    private string originalIap;
    private string currentPackLimitedOfferKey;
    private bool isShowingLimitedOffer;
    private float updateTextValuesRefreshCooldown;
    private Action onClose;
    private StoreProductData storeProductData;
    private Action<TransactionResult> callback;
    public bool IsShowing { get; private set; }

    public void ShowPurchaseButton( string iap, string location, Action onClose = null )
    {
        if ( buyOnlyOncePerGameversion )
        {
            if ( PlayerData.lastBoughtOffersPerGameVersion.Contains ( iap ) )
            {
                return;
            }
        }

        originLocation = location;

        this.iap = iap;
        originalIap = iap;
        this.onClose = onClose;
        UpdateValues ( );

        if ( !gameObject.activeSelf )
        {
            gameObject.SetActive ( true );
        }

        StartCoroutine ( ShowRoutine ( ) );
    }

    private string GetProductImagePath ( )
    {
        var products = DataSheet.StoreItems.data;
        for ( int i = 0; i < products.Count; i++ )
        {
            var storeItemData = products[i];
            if ( storeItemData != null && storeItemData.iap == iap )
            {
                return i.ToString ( );
            }
        }
        return string.Empty;

    }

    private void UpdateValues ( )
    {
        DataStoreItem storeItemData = DataSheet.StoreItems.GetStoreItemByIAP ( iap );
        var productImagePath = GetProductImagePath ();
        if ( storeItemData == null )
        {
            Debug.LogErrorFormat ( "Unable to find iap identifier '{0}' , unable to show IAP store popup!", iap );
            return;
        }


        storeProductData = new StoreProductData ( storeItemData, productImagePath, false );

        var mainSprite = storeIcons.GetIconSpriteByImagePath ( storeProductData.productImagePath );
        if ( mainSprite != null )
        {
            mainImage.sprite = mainSprite;
        }

        currentPackLimitedOfferKey = storeItemData.limitedOfferKey;

        if ( titleText != null )
        {
            titleText.text = storeProductData.title;
        }

        UpdatePricing ( storeItemData );
    }

    private void UpdatePricing ( DataStoreItem storeItemData )
    {
        string iapID = storeItemData.iap;
        string amount = string.Empty;
        if ( !string.IsNullOrEmpty ( storeItemData.limitedOfferKey ) && !string.IsNullOrEmpty ( storeItemData.limitedOfferIap ) )
        {
            bool isLimitedOfferOnCooldown = PlayerData.CooldownTimes.IsOnCooldown ( storeItemData.limitedOfferKey );
            if ( isLimitedOfferOnCooldown )
            {
                iapID = storeItemData.limitedOfferIap;
                amount = storeItemData.iap;
            }
        }





        string buttonText = string.Empty;
        string stickerText = string.Empty;
        buttonText = TSLocalization.GetTranslation ( "common_buy_btn" );
        stickerText = null;

        bool isSale = !string.IsNullOrEmpty ( stickerText );

        if ( purchaseButtonNormal != null && purchaseButtonNormal.gameObject != null )
        {
            purchaseButtonNormal.gameObject.SetActive ( !isSale ); // If we don't have a sale, we use display the normal button, otherwise we should display the special sale button.
        }
        if ( purchaseButtonSale != null && purchaseButtonSale.gameObject != null )
        {
            purchaseButtonSale.gameObject.SetActive ( isSale ); // If we don't have a sale, we don't need to display the special sale button, otherwise we should display it.
        }

        if ( purchaseButtonNormal != null )
        {
            purchaseButtonNormal.SetTexts ( buttonText, stickerText );
        }
        if ( purchaseButtonSale != null )
        {
            purchaseButtonSale.SetTexts ( buttonText, stickerText );
        }

    
        if ( m_VideoGroup ) m_VideoGroup.SetActive ( false );

        purchaseButtonNormal.currentPrice.gameObject.SetActive ( true );



        switch ( iapID ) {
            case "com.thrillrush.diamondpack2":
                if ( m_VideoGroup ) m_VideoGroup.SetActive ( true );

                purchaseButtonNormal.currentPrice.gameObject.SetActive ( false );
                break;
            case "com.thrillrush.diamondpack3":
                purchaseButtonNormal.SetTexts ( "￥ 1", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 1", string.Empty );

                break;
            case "com.thrillrush.diamondpack4":
                purchaseButtonNormal.SetTexts ( "￥ 2", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 2", string.Empty );
                break;
            case "com.thrillrush.diamondsale2":
                purchaseButtonNormal.SetTexts ( "￥ 2", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 2", string.Empty );
                break;
            case "com.thrillrush.diamondpack5":
                purchaseButtonNormal.SetTexts ( "￥ 3", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 3", string.Empty );
                break;
            case "com.thrillrush.diamondpack6":
                purchaseButtonNormal.SetTexts ( "￥ 4", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 4", string.Empty );
                break;
            case "com.thrillrush.alloutfitsvehiclespack":
                purchaseButtonNormal.SetTexts ( "￥ 5", string.Empty );
                purchaseButtonSale.SetTexts ( "￥ 5", string.Empty );
                break;
            default: break;
        }
    }

    void Update ( )
    {
        if ( isShowingLimitedOffer )
        {
            if ( updateTextValuesRefreshCooldown <= 0 )
            {
                updateTextValuesRefreshCooldown = 0.2f;
            }
            else
            {
                updateTextValuesRefreshCooldown -= Time.unscaledDeltaTime;
            }
        }
    }

    private string GetPackOfferTimeLeft ( )
    {
        int seconds = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown ( currentPackLimitedOfferKey );
        if ( disableWhenTimerIsOver && seconds < 1 )
        {
            Hide ( );
        }

        if ( seconds < 3600 )
        {
            return TimeToStringUtil.SecondsToStringMMSS ( seconds ); ;
        }
        else
        {
            return TimeToStringUtil.SecondsToStringHHMMSS ( seconds );
        }
    }

    private IEnumerator ShowRoutine ( )
    {
        if ( !IsShowing )
        {
            yield return null; // Delay one frame, making sure everything is initialized properly.
            IsShowing = true;
            for ( int i = 0; i < inEffects.Count; i++ )
            {
                inEffects[i].Play ( );
            }
        }

        bool shouldShowLimitedOffer = !string.IsNullOrEmpty ( currentPackLimitedOfferKey );
        if ( shouldShowLimitedOffer && !isShowingLimitedOffer )
        {
            isShowingLimitedOffer = true;
        }
        else if ( !shouldShowLimitedOffer && isShowingLimitedOffer )
        {
            isShowingLimitedOffer = false;
        }
    }

    public void Hide ( )
    {
        if ( IsShowing )
        {
            IsShowing = false;
            for ( int i = 0; i < outEffects.Count; i++ )
            {
                outEffects[i].Play ( );
            }
        }

        isShowingLimitedOffer = false;
    }
    public void DisableGameObject ( )
    {
        IsShowing = false;
        gameObject.SetActive ( false );
    }

    public void OnCloseRequest ( )
    {
        onClose?.Invoke ( );
        Hide ( );
    }

    public void HandlePurchasingIAP ( Action<TransactionResult> callback )
    {
        if ( this.callback != null )
        {
            callback ( TransactionResult.ExistingPurchasePending );
            return;
        }
        this.callback = callback;


        objectPurchasingOverlay.SetActive ( true );
        UnityIAP.Purchase ( iap, Callback_IAPPurchase );
    }

    private void Callback_IAPPurchase ( TransactionResult transactionResult )
    {
        objectPurchasingOverlay.SetActive ( false );
        callback?.Invoke ( transactionResult );
        callback = null;
    }

    public void OnPurchaseButtonClick ( )
    {
        Debug.LogError ( "my专属log----iap：" + iap );
        switch (iap)
        {
            case "com.thrillrush.diamondpack2":
                UnityCallSDK.Instance.FreeGems ( () => {
                    UnityIAP.Purchase ( iap, Callback_IAPPurchase );
                } );

                break;
            case "com.thrillrush.diamondpack3":
                UnityCallSDK.Instance.BuyGem_580 ();

                break;
            case "com.thrillrush.diamondpack4":
                UnityCallSDK.Instance.BuyGem_1850 ();

                break;
            case "com.thrillrush.diamondsale2":
                UnityCallSDK.Instance.BuyGem_1850 ();

                break;
            case "com.thrillrush.diamondpack5":
                UnityCallSDK.Instance.BuyGem_5300 ();

                break;
            case "com.thrillrush.diamondpack6":
                UnityCallSDK.Instance.BuyGem_12600 ();

                break;
            case "com.thrillrush.alloutfitsvehiclespack":
                UnityCallSDK.Instance.BuyUnlockAll ( () => {} );

                break;
            default:
                break;
        }
    }


    private void OnIAPPurchaseCallback ( TransactionResult transactionResult )
    {
        objectPurchasingOverlay.SetActive ( false );

        if ( transactionResult != TransactionResult.Succesfull )
        {
            UnityIAP.ShowErrorPopupForMessage ( transactionResult );
            OnCloseRequest ( );
            return;
        }

        DataStoreItem storeItemData = DataSheet.StoreItems.GetStoreItemByIAP ( iap );

        int amount = storeItemData.value;

        DataReward reward = new DataReward
        {
            diamondAmount = amount
        };


        UREvents.TrackIAPPurchase ( iap, originLocation, "IAP Store Popup" );
        SingleSceneSingleton<RewardManager>.Instance.Reward ( RewardSource.IAP, reward, "Limited time offer ( 1 Hour promotion )" );




        if ( buyOnlyOncePerGameversion )
        {
            PlayerData.lastBoughtOffersPerGameVersion.Add ( originalIap );
            if ( !string.IsNullOrEmpty ( currentPackLimitedOfferKey ) )
            {
                PlayerData.CooldownTimes.SetCooldown ( currentPackLimitedOfferKey , DateTime.MinValue);
            }
            // We need to save this right away if we don't want to player to buy again
            GameController.Instance.SavePlayerData ( immediately: true );
        }


        OnCloseRequest ( );
    }
}
