/*
 * Offers to sell the character or ride the player last tried out, either for discounted diamonds
 * or through an in-app purchase. Show stores the callbacks, then UpdateValues reads the try-out
 * identifier and fills the images, texts and buttons. UpdateValues also clears that identifier in
 * player data and saves, and the intro effects play one frame later. The diamond click and a
 * successful IAP callback both end in OnPurchaseSuccess, which selects the item, reloads the
 * player's asset, saves, hides the popup and reports the identifier. The identifier, the trying
 * flags, cachedDiamondCost and iap are set in UpdateValues and read by the click handlers, so Show
 * must run before the buttons are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TSGUI;

public sealed class TryOutOfferPopup : MonoBehaviour
{
    [Header("Effects")]
    [SerializeField] private List<TSEffectsGroup> inEffects;
    [SerializeField] private List<TSEffectsGroup> outEffects;

    [Header("Parent Gameobjects")]
    [SerializeField] private GameObject onsaleBannerParentObj;

    [Header("Button Elements")]
    [SerializeField] private ButtonContainer buttonContainerGoldDiamondBuySkin;
    [SerializeField] private GameObject buyIAPParentObj;

    [Header("Texts")]
    [SerializeField] private Text iapPriceText;
    [SerializeField] private Text messageText;

    [Header("Images")]
    [SerializeField] private Image characterImage;
    [SerializeField] private Image rideImage;

    private string latestTryingOutIdentifier;
    private bool wasTryingCharacter;
    private bool wasTryingRide;
    /// <summary>
    /// Fraction taken off the diamond price; 0.5 halves it.
    /// </summary>
    private float discount = 0.5f;
    /// <summary>
    /// Set only when no IAP is needed; otherwise it keeps its previous value or 0.
    /// </summary>
    private int cachedDiamondCost;
    private Action<int> notEnoughDiamondsCallback;
    private Action<string> onPurchaseSuccessCallback;
    /// <summary>
    /// Product id passed to UnityIAP.Purchase, taken from the tried item's data.
    /// </summary>
    private string iap = string.Empty;

    #region Properties
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private ResourceLoader ResourceLoader { get { return Singleton<ResourceLoader>.Instance; } }
    #endregion

    #region LifeCycle Calls
    public void Show(Action<string> onPurchaseSuccessCallback, Action<int> notEnoughDiamondsCallback)
    {
        this.onPurchaseSuccessCallback = onPurchaseSuccessCallback;
        this.notEnoughDiamondsCallback = notEnoughDiamondsCallback;

        UpdateValues();
        gameObject.SetActive(true);
        // The coroutine needs the object active, so SetActive must come first.
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        // The IsShowing guard stops a second Show from replaying the intro effects; IsShowing only
        // turns true after one frame has been waited.
        if (!IsShowing)
        {
            yield return null;
            IsShowing = true;

            for (int i = 0; i < inEffects.Count; i++)
            {
                inEffects[i].Play(true);
            }
        }
    }

    /// <summary>
    /// Plays the outro effects but leaves the object active; DisableGameObject deactivates it.
    /// </summary>
    public void Hide()
    {
        if (IsShowing == false)
            return;

        IsShowing = false;

        for (int i = 0; i < outEffects.Count; i++)
        {
            outEffects[i].Play(true);
        }
    }

    public void DisableGameObject()
    {
        IsShowing = false;
        gameObject.SetActive(false);
    }
    #endregion

    #region Setup Methods
    private void UpdateValues()
    {
        latestTryingOutIdentifier = PlayerData.TryOuts.LatestTryingOutIdentifier;

        // With no identifier the popup keeps its previous content and flags, and nothing is saved.
        if (string.IsNullOrEmpty(latestTryingOutIdentifier))
        {
            return;
        }

        wasTryingCharacter = IdentifierUtil.IsCharacterId(latestTryingOutIdentifier);
        wasTryingRide = IdentifierUtil.IsRideId(latestTryingOutIdentifier);

        int diamondCost = 0;
        string image = string.Empty;
        bool needsIAP = false;

        // Both images start hidden, and the matching one is shown only once its sprite has loaded
        // asynchronously.
        if (characterImage != null)
        {
            characterImage.gameObject.SetActive(false);
        }
        if (rideImage != null)
        {
            rideImage.gameObject.SetActive(false);
        }

        if (wasTryingCharacter)
        {
            DataCharacter triedOutCharacter = DataSheet.Characters.GetCharacterByIdentifier(latestTryingOutIdentifier);
            // The cast truncates any fractional cost.
            diamondCost = (int)triedOutCharacter.diamondCost;
            image = triedOutCharacter.GetLargeImagePath();
            needsIAP = !string.IsNullOrEmpty(triedOutCharacter.iap);
            iap = triedOutCharacter.iap;

            //Load
            if (characterImage != null)
            {
                ResourceLoader.LoadSprite(image, (sprite) =>
                {
                   characterImage.material = triedOutCharacter.shadingType.GetMaterial();
                    characterImage.sprite = sprite;
                    characterImage.gameObject.SetActive(true);
                });
            }
        }
        else if (wasTryingRide)
        {
            DataRide triedOutRide = DataSheet.Rides.GetRideByIdentifier(latestTryingOutIdentifier);
            diamondCost = (int)triedOutRide.diamondCost;
            image = triedOutRide.GetLargeImagePath();
            needsIAP = !string.IsNullOrEmpty(triedOutRide.iap);
            iap = triedOutRide.iap;

            //Load
            if (rideImage != null)
            {
                ResourceLoader.LoadSprite(image, (sprite) =>
                {
                    rideImage.material = triedOutRide.shadingType.GetMaterial();
                    rideImage.sprite = sprite;
                    rideImage.gameObject.SetActive(true);
                });
            }
        }

        //Update values
        if (!needsIAP)
        {
            // Mathf.RoundToInt sends .5 to the nearest even integer; a cost of 125 gives 125 -
            // 62.5 = 62.5, which becomes 62.
            int discountedCost = Mathf.RoundToInt(diamondCost - diamondCost * discount);
            buttonContainerGoldDiamondBuySkin.UpdateCosts(diamondCost, discountedCost);
            cachedDiamondCost = discountedCost;

            if (onsaleBannerParentObj != null)
            {
                onsaleBannerParentObj.SetActive(true);
            }
            if (messageText != null)
            {
                messageText.text = TSLocalization.GetTranslation("popup_tryout_description_txt");
            }
        }
        else
        {
            // The banner and message are updated only when iapPriceText is assigned.
            if (iapPriceText != null)
            {
                iapPriceText.text = TSLocalization.GetTranslation("common_buy_btn");
                if (onsaleBannerParentObj != null)
                {
                    onsaleBannerParentObj.SetActive(false);
                }
                if (messageText != null)
                {
                    messageText.text = TSLocalization.GetTranslation("special_ride_txt");
                }
            }
        }

        // Exactly one purchase path is visible: the IAP button or the diamond button.
        if (buyIAPParentObj != null)
        {
            buyIAPParentObj.SetActive(needsIAP);
        }
        if (buttonContainerGoldDiamondBuySkin != null)
        {
            buttonContainerGoldDiamondBuySkin.objectContainer.SetActive(!needsIAP);
        }

        //Update values
        PlayerData.TryOuts.LatestTryingOutIdentifier = null;
        // The identifier in player data was cleared just above, and this save persists that; the
        // field copy stays for the purchase handlers.
        GameController.Instance.SavePlayerData();
    }

    public bool IsShowing
    {
        get; private set;
    }
    #endregion

    /// <summary>
    /// Locals shadow the fields and recompute the type from the identifier; an identifier that is
    /// neither a character nor a ride ends here without selecting anything.
    /// </summary>
    private void OnPurchaseSuccess()
    {
        if (string.IsNullOrEmpty(latestTryingOutIdentifier))
        {
            return;
        }

        bool wasTryingCharacter = IdentifierUtil.IsCharacterId(latestTryingOutIdentifier);
        bool wasTryingRide = IdentifierUtil.IsRideId(latestTryingOutIdentifier);

        string lastIdentifier;
        if (wasTryingCharacter)
        {
            DataCharacter latestTriedOutCharacter = DataSheet.Characters.GetCharacterByIdentifier(latestTryingOutIdentifier);
            // The current selection is read before SelectSkin replaces it, so its asset can be
            // unloaded.
            lastIdentifier = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;

            PlayerData.CharacterSkinSelections.SelectSkin(latestTriedOutCharacter.identifier);
        }
        else if (wasTryingRide)
        {
            DataRide latestTriedOutRide = DataSheet.Rides.GetRideByIdentifier(latestTryingOutIdentifier);
            lastIdentifier = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

            PlayerData.RideSkinSelections.SelectSkin(latestTriedOutRide.identifier);
        }
        else
        {
            return;
        }

        // Captured for the load callback and the success callback below.
        string currentUnlockedIdentifier = latestTryingOutIdentifier;
        // The load completes asynchronously; if no player exists when it does, nothing is applied.
        ResourceLoader.UnloadAndLoad("Player/Characters/" + lastIdentifier, "Player/Characters/" + currentUnlockedIdentifier, loadData =>
        {
            Player player = Player.PlayerReference;
            if (player == null)
                return;

            if (wasTryingCharacter)
            {
                player.InitializeCharacter(loadData as CharacterScriptable);
            }
            else if (wasTryingRide)
            {
                player.Init(loadData as GameObject, latestTryingOutIdentifier);
            }
        });

        // Saving and hiding happen right away, without waiting for the asset load.
        GameController.Instance.SavePlayerData();
        Hide();

        if (onPurchaseSuccessCallback != null)
        {
            onPurchaseSuccessCallback(currentUnlockedIdentifier);
        }
    }

    #region UI Callbacks
    /// <summary>
    /// If the player lacks diamonds, the callback receives the discounted cost and no purchase is
    /// tried.
    /// </summary>
    public void OnPurchaseWithDiamondsClick()
    {
        if (!PlayerData.Currencies.HasEnoughDiamondsForValue(cachedDiamondCost))
        {
            if (notEnoughDiamondsCallback != null)
            {
                notEnoughDiamondsCallback(cachedDiamondCost);
            }
            return;
        }

        // If neither flag is set, hasUnlocked stays false and nothing further happens.
        bool hasUnlocked = false;
        if (wasTryingCharacter)
        {
            hasUnlocked = PlayerData.CharacterUnlocks.PurchaseCharacterCustomAmount(latestTryingOutIdentifier, cachedDiamondCost, false, "Try-out Purchase", "Try Out Offer");
        }
        else if (wasTryingRide)
        {
            hasUnlocked = PlayerData.RideUnlocks.PurchaseRideCustomAmount(latestTryingOutIdentifier, cachedDiamondCost, false, "Try-out Purchase", "Try Out Offer");
        }

        if (hasUnlocked)
        {
            OnPurchaseSuccess();
        }
    }

    /// <summary>
    /// Uses the product id from the last UpdateValues.
    /// </summary>
    public void OnPurchaseIAPClick()
    {
        UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
    }

    private void OnIAPPurchaseCallback(TransactionResult transactionResult)
    {
        // Any result other than success shows an error popup and grants nothing.
        if (transactionResult != TransactionResult.Succesfull)
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
            return;
        }

        // The reward carries the tried identifier in otherPrizes so the RewardManager can grant
        // that item.
        DataReward rewardData = new DataReward()
        {
            otherPrizes = latestTryingOutIdentifier
        };
        SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAP, rewardData, "Try Out Offer", string.Empty, null, 0, false);
        UREvents.TrackIAPPurchase(latestTryingOutIdentifier, "Try Out Offer", "Try Out Offer");

        OnPurchaseSuccess();
    }
    #endregion

    #region ButtonContainer
    /// <summary>
    /// Serialized group for the diamond purchase button and its two price labels.
    /// </summary>
    [System.Serializable]
    private class ButtonContainer
    {
        public GameObject objectContainer;
        public Text textButtonDiamonds;
        public Text textButtonDiamondsCrossedOut;

        /// <summary>
        /// The main label shows the discounted price and the crossed-out label the normal one;
        /// labels that are unassigned are skipped.
        /// </summary>
        public void UpdateCosts(int normalDiamondCost, int discountDiamondCost)
        {
            if (textButtonDiamonds != null)
            {
                textButtonDiamonds.text = discountDiamondCost.ToString();
            }
            if (textButtonDiamondsCrossedOut != null)
            {
                textButtonDiamondsCrossedOut.text = normalDiamondCost.ToString();
            }
        }
    }
    #endregion
}
