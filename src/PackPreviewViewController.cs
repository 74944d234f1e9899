using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

using Spine.Unity;
using TSGUI;
using System;

public class PackPreviewViewController : TSViewController
{
    [SerializeField] CanvasGroup canvasGroup = null;
    [Header("Looping EffectGroups")]
    [SerializeField] TSEffectsGroup[] loopingEffectsToStart = null;

    [SerializeField] Text textPackName = null;

    [Space]
    [SerializeField] Text textCharacters = null;
    [SerializeField] Text textCharactersPlus = null;
    [SerializeField] Text textCharactersValue = null;

    [Space]
    [SerializeField] Text textRides = null;
    [SerializeField] Text textRidesPlus = null;
    [SerializeField] Text textRidesValue = null;

    [Space]
    [SerializeField] Text textDiamondsValue = null;

    [SerializeField] Text limitedOfferTimeText = null;

    [Header("Images")]
    [SerializeField] Image imageDiamond = null;

    [Header("Effects")]
    [SerializeField] List<TSEffectsGroup> saleEffectsOnShow = new List<TSEffectsGroup>();
    [SerializeField] List<TSEffectsGroup> saleEffectsOnHide = new List<TSEffectsGroup>();

    [Header("Buttons")]
    [SerializeField] IAPPackView.PurchaseButton buttonPurchaseNormal = null;
    [SerializeField] IAPPackView.PurchaseButton buttonPurchaseSale = null;
    [SerializeField] Button buttonContinue = null;
    [SerializeField] TSEffectsGroup StatsPanelShowEffect = null;

    [Header("Misc")]
    [SerializeField] GameObject objectPurchasingOverlay = null;
    [SerializeField] GameObject statsPanelObject = null;
    [SerializeField] GameObject buyPanelGameobject = null;

    [Header("External Elements")]
    [SerializeField] private PlayerStatsViewController playerStatsViewController = null;

    [SerializeField] private Text m_TextPrice = null;
    [SerializeField] private GameObject m_VideoGroup = null;

    private PackIcons _packIcons;
    private PackIcons packIcons
    {
        get
        {
            if (_packIcons == null)
            {
                _packIcons = PackIcons.GetInstance();
            }
            return _packIcons;
        }
    }

    private PreviewModeHandler PreviewModeHandler
    {
        get
        {
            return SingleSceneSingleton<PreviewModeHandler>.Instance;
        }
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    private string originLocation = String.Empty;
    private string selectedIdentifier = String.Empty;
    private DataIAPPack pack;
    private bool shouldShowLimitedOffer;
    private bool inputIsBlocked;
    private bool needToShowStatsPanel;
    private bool hasPurchased;
    private bool didComeFromGameplay;
    private bool backButtonIsBlocked;
    private float updateTextVisualsRefreshCooldown;

    private int numberOfCharacters;
    private int numberOfRides;
    private int numberOfDiamonds;

    private Action externalBackButtonAction;

    public bool IsShowing { get; private set; }

    private MainMenuBackgroundCamera mainMenuBackgroundCamera;

    private IEnumerator Start()
    {
        GameObject characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
        while (characterRideMenuContainer == null)
        {
            yield return null;
            characterRideMenuContainer = SceneContainerObject.GetReference("CharacterRideInMenu");
        }

        mainMenuBackgroundCamera = characterRideMenuContainer.GetComponent<MainMenuBackgroundCamera>();
    }

    private void UpdateBackgroundBasedOnOverrideMaterial()
    {
        ShadingType overrideMaterial = DataSheet.IAPPacks.GetOverrideMaterialTypeForFirstRideInPack(pack.id);
        if (mainMenuBackgroundCamera != null)
        {
            if (overrideMaterial == ShadingType.NEON ||
                overrideMaterial == ShadingType.Christmas
                )
            {
                mainMenuBackgroundCamera.FadeToWorld2Background();
            }
            else
            {
                mainMenuBackgroundCamera.FadeToNormalBackground();
            }
        }
    }

    public void SetData(DataIAPPack pack, string originLocation = null, string selectedIdentifier = null)
    {
        this.pack = pack;
        this.originLocation = originLocation;
        this.selectedIdentifier = selectedIdentifier;

        didComeFromGameplay = originLocation == "Promo Popup ( Coming from gameplay )";

        needToShowStatsPanel = false;
        inputIsBlocked = false;
        IsShowing = true;
        backButtonIsBlocked = true;

        PreviewModeHandler.LoadPackData(pack);

        numberOfCharacters = PreviewModeHandler.GetNumberOfCharactersInPack();
        numberOfRides = PreviewModeHandler.GetNumberOfRidesInPack();
        numberOfDiamonds = PreviewModeHandler.GetNumberOfDiamondsInPack();
    }

    public override void ViewDidAppear(bool animated)
    {
        Singleton<GameController>.Instance.HideWorldmapView();
        UpdateBackgroundBasedOnOverrideMaterial();

        if (!hasPurchased)
        {
            //Do we need to show the stats panel?
            if (needToShowStatsPanel)
            {
                ShowStatsPanelEffect();
            }
            else
            {
                statsPanelObject.SetActive(false);
            }

            if (shouldShowLimitedOffer)
            {
                PlaySaleShowEffects();
            }
        }
        else
        {
            hasPurchased = false;
        }

        UREvents.SetCurrentScreen("Pack Preview");

        base.ViewDidAppear(animated);

        for (int i = 0; i < loopingEffectsToStart.Length; i++)
        {
            loopingEffectsToStart[i].Play(true);
        }

        backButtonIsBlocked = false;
    }

    public override void ViewWillDisappear(bool animated)
    {
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        playerStatsViewController.ShowPlayerStats();
        playerStatsViewController.ShowBackButton();

        base.ViewWillDisappear(animated);

        if (mainMenuBackgroundCamera != null)
        {
            mainMenuBackgroundCamera.FadeToNormalBackground();
        }
    }

    private void ShowPreviewMode()
    {
        bool isUnlockAll = pack.iap.ToString().Contains("alloutfits") || pack.iap.ToString().Contains("alloutfitsvehiclespack") || pack.iap.ToString().Contains(".allvehiclepack");
        PreviewModeHandler.Show(isUnlockAll);

        TrackPreviewPopupClickEvent("Open");
    }

    private void UpdatePricing()
    {
        string identifier = (string)pack.iap;
        string identifierOld = (string)pack.iapOldPrice;

        bool hasLimitedOffer = !string.IsNullOrEmpty(pack.limitedOfferKey) && !string.IsNullOrEmpty((string)pack.limitedOfferIap);

        if (hasLimitedOffer && PlayerData.CooldownTimes.IsOnCooldown(pack.limitedOfferKey))
        {
            identifier = (string)pack.limitedOfferIap;
            identifierOld = (string)pack.iap;
        }

        string price = string.Empty;

        string priceOld = string.Empty;

        price = TSLocalization.GetTranslation("common_buy_btn");

        priceOld = null;

        bool isOnSale = !string.IsNullOrEmpty(priceOld);
        buttonPurchaseNormal.gameObject.SetActive(!isOnSale);
        buttonPurchaseSale.gameObject.SetActive(isOnSale);
        buttonPurchaseSale.SetTexts(price, priceOld);

        m_TextPrice.gameObject.SetActive(true);

        if (m_VideoGroup)
        {
            m_VideoGroup.SetActive(false);
        }

        switch (identifier)
        {
            case "com.thrillrush.unicorn":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.robot":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.neonpack":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.pink":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.usapack":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.lights":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
            case "com.thrillrush.alloutfitsvehiclespack":
                {
                    m_TextPrice.gameObject.SetActive(false);
                    if (m_VideoGroup)
                    {
                        m_VideoGroup.SetActive(true);
                    }
                }
                break;
        }
    }

    private void ShowStatsPanelEffect()
    {
        StatsPanelShowEffect.Play(true);

    }

    private void PlaySaleShowEffects()
    {
        if (!shouldShowLimitedOffer)
        {
            return;
        }

        for (int i = 0; i < saleEffectsOnShow.Count; i++)
        {
            TSEffectsGroup effect = saleEffectsOnShow[i];

            if (effect == null)
            {
                continue;
            }

            effect.Play(true);
        }
    }

    private void PlaySaleHideEffects()
    {
        for (int i = 0; i < saleEffectsOnHide.Count; i++)
        {
            TSEffectsGroup effect = saleEffectsOnHide[i];

            if (effect == null)
            {
                continue;
            }

            effect.Play(true);
        }
    }

    private void PlayHideEffects()
    {
        if (DataSheet.IAPPacks.PackIsOnCooldown(pack))
        {
            PlaySaleHideEffects();
        }
    }

    public override void Back()
    {
        if (backButtonIsBlocked)
        {
            return;
        }

        IsShowing = false;
        hasPurchased = false;

        PreviewModeHandler.Hide();

        base.Back();
    }

    private void Update()
    {
        if (limitedOfferTimeText == null || !shouldShowLimitedOffer)
        {
            // We're not showing the limited time offer, exit...
            return;
        }

        // We have a limited time offer, do a timer
        if (pack == null)
        {
            // Pack is empty, exit....
            return;
        }

        if (updateTextVisualsRefreshCooldown > 0.0F)
        {
            updateTextVisualsRefreshCooldown -= Time.unscaledDeltaTime;
            return;
        }

        UpdateLimitedTimeOfferText();

        updateTextVisualsRefreshCooldown = 0.2F; //Only update once in a while :)
    }

    private void LimitedOfferEnded()
    {
        PlaySaleHideEffects();
        UpdatePricing();
        shouldShowLimitedOffer = false;
    }

    private void UpdateLimitedTimeOfferText()
    {
        if (limitedOfferTimeText == null)
        {
            return;
        }

        if (pack == null)
        {
            return;
        }

        int remainingCoolDown = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(pack.limitedOfferKey);

        if (remainingCoolDown < 1)
        {
            LimitedOfferEnded();
        }

        string timeString = string.Empty;

        if (remainingCoolDown < 3600)
        {
            timeString = TimeToStringUtil.SecondsToStringMMSS(remainingCoolDown);
        }
        else
        {
            timeString = TimeToStringUtil.SecondsToStringHHMMSS(remainingCoolDown);
        }

        if (DataSheet.IAPPacks.PackIsOnCooldown(pack))
        {
            limitedOfferTimeText.text = timeString;
        }
    }

    private void UpdateValues()
    {
        // Determine if the user has bought an IAP
        bool hasPurchasedAnIAPAlready = PlayerData.purchasedAnyIAP.value;
        bool hasNotPurchasedAnIAPAlready = !hasPurchasedAnIAPAlready;

        // Determine if the pack has content, if not we hide it
        bool packHasDiamonds = numberOfDiamonds > 0;
        bool packHasRides = numberOfRides > 0;
        bool packHasCharacters = numberOfCharacters > 0;

        // Set Pack Title
        if (textPackName)
        {
            textPackName.text = TSLocalization.GetTranslation(pack.titleKey);
        }

        // Default Values and Visibility
        if (textCharacters)
        {
            textCharacters.gameObject.SetActive(packHasCharacters);
        }
        if (textCharactersValue)
        {
            textCharactersValue.gameObject.SetActive(packHasCharacters);
            if (packHasCharacters)
            {
                textCharactersValue.text = numberOfCharacters.ToString();
            }
        }
        if (textCharactersPlus)
        {
            textCharactersPlus.gameObject.SetActive(packHasCharacters && packHasRides);
        }

        if (textRides)
        {
            textRides.gameObject.SetActive(packHasRides);
        }

        if (textRidesValue)
        {
            textRidesValue.gameObject.SetActive(packHasRides);
            if (packHasRides)
            {
                textRidesValue.text = numberOfRides.ToString();
            }
        }

        if (textRidesPlus)
        {
            textRidesPlus.gameObject.SetActive(packHasRides && packHasDiamonds);
        }

        if (imageDiamond)
        {
            imageDiamond.gameObject.SetActive(packHasDiamonds);
        }

        if (textDiamondsValue)
        {
            textDiamondsValue.gameObject.SetActive(packHasDiamonds);
            if (packHasDiamonds)
            {
                textDiamondsValue.text = numberOfDiamonds.ToString();
            }
        }
    }

    private IEnumerator CloseAfterDelay()
    {
        while (hasPurchased)
        {
            yield return null;
        }

        Back();
    }

    private void CheckIfUserAlreadyHasBoughtPack()
    {
        if (PlayerData.Packs.DidBuyPack(pack.id))
        {
            OnNoThanksClicked();
        }
    }

    private void TrackPreviewPopupClickEvent(string clickActionName)
    {
        UREvents.TrackPreviewPackPopupClick((string)pack.iap, clickActionName, selectedIdentifier, originLocation);
    }

    #region Button Calls
    private void OnIAPPurchaseCallback(TransactionResult transactionResult)
    {
        objectPurchasingOverlay.SetActive(false);
        if (transactionResult != TransactionResult.Succesfull)
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
            return;
        }

        string rewardsForPon = DataIAPPackModel.GetPackRewardString(pack.id);

        DataReward reward = new DataReward()
        {
            otherPrizes = rewardsForPon
        };

        if (pack.packRewardKey == "pack_all_character_ride")
        {
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, reward,
                                                                "Store",
                                                                rewardsForPon,
                                                                () =>
                                                                {
                                                                    StartCoroutine(CloseAfterDelay());
                                                                });
        }
        else
        {
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, reward,
                                                                "Store",
                                                                rewardsForPon,
                                                                () =>
                                                                {
                                                                    StartCoroutine(CloseAfterDelay());
                                                                });
        }

        TrackPreviewPopupClickEvent("Purchase Succes");

        string pack_id = (string)pack.iap;

        UREvents.TrackBoughtItemInPopup(pack_id, originLocation, PopupEventType.PreviewPopup);
        UREvents.TrackIAPPurchase(pack_id, originLocation, "Pack Preview");

        PreviewModeHandler.Hide();

        hasPurchased = true;
    }

    public void OnClickedVIPButton()
    {
        PopupUtil.Show("PopupVIPSubscription", CheckIfUserAlreadyHasBoughtPack);
    }

    public void OnPurchasePack()
    {
        string identifier = pack.GetNewIAPPrice();
        PurchasePack(identifier);
    }

    private void PurchasePack(string iap)
    {
        switch (iap)
        {
            case "com.thrillrush.unicorn":
                {
                    UnityCallSDK.Instance.BuyUnicornPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.robot":
                {
                    UnityCallSDK.Instance.MechanicalPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.neonpack":
                {
                    UnityCallSDK.Instance.BuyNeonPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.pink":
                {
                    UnityCallSDK.Instance.BuyPinkPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.usapack":
                {
                    UnityCallSDK.Instance.USAPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.lights":
                {
                    UnityCallSDK.Instance.BuyLigntPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.alloutfitsvehiclespack":
                {
                    UnityCallSDK.Instance.BuyUnlockAll(() =>
                    {
                        UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                    });
                }
                break;
        }
    }

    public void OnNoThanksClicked()
    {
        if (inputIsBlocked)
            return;

        TrackPreviewPopupClickEvent("Close");

        inputIsBlocked = true;
        Back();
    }

    #endregion

}
