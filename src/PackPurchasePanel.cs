using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class PackPurchasePanel : DataDrivenUI<string>
{
    [SerializeField]
    private GameObject packPurchaseContainer = null;

    [SerializeField]
    private Text packNameText = null;

    [SerializeField]
    private PackContentsDoubleLine packContents = null;

    [SerializeField]
    private ProductPriceButton productPriceButton = null;

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private readonly EventVariable<PackPurchasePanel, DataIAPPack> pack;


    protected PackPurchasePanel()
    {
        this.pack = new EventVariable<PackPurchasePanel, DataIAPPack>(this, null);
    }

    protected override void OnEnableSub()
    {
        this.pack.onValueChangeImmediate += this.OnValueChanged_Pack;

        OnValueChanged_Pack(this.pack.value, this.pack.value);
    }

    protected override void OnDisableSub()
    {
        this.pack.onValueChangeImmediate -= this.OnValueChanged_Pack;
    }

    protected override void OnValueChanged_Data(string oldValue, string newValue)
    {
        DataIAPPack resultPack;

        if (this.TryGetCharacterPack(newValue, out resultPack))
        {
            this.pack.value = resultPack;
        }
        else if (this.TryGetRidePack(newValue, out resultPack))
        {
            this.pack.value = resultPack;
        }
        else
        {
            this.pack.value = null;
        }
    }

    private bool TryGetCharacterPack(string identifier, out DataIAPPack pack)
    {
        if (!DataSheet.Characters.IsCharacter(identifier))
        {
            pack = null;
            return false;
        }

        if (GameController.PlayerData.CharacterUnlocks.HasUnlocked(identifier))
        {
            pack = null;
            return false;
        }

        return DataSheet.IAPPacks.TryGetPackWithContent(identifier, out pack);
    }

    private bool TryGetRidePack(string identifier, out DataIAPPack pack)
    {
        if (!DataSheet.Rides.IsRide(identifier))
        {
            pack = null;
            return false;
        }

        if (GameController.PlayerData.RideUnlocks.HasUnlocked(identifier))
        {
            pack = null;
            return false;
        }

        return DataSheet.IAPPacks.TryGetPackWithContent(identifier, out pack);
    }

    private void OnValueChanged_Pack(DataIAPPack oldValue, DataIAPPack newValue)
    {
        this.packPurchaseContainer.SetActive(newValue != null);
        if (newValue == null)
        {
            return;
        }

        this.packNameText.text = TSLocalization.GetTranslation(newValue.titleKey);

        this.packContents.SetData(new PackContentsLineData(newValue, false));
        this.productPriceButton.SetData(new ProductPriceButtonData(newValue, this.OnPress_PurchasePack));
        this.productPriceButton.SetIAPKey((string)newValue.iap);
    }

    public void OnPress_PreviewPack()
    {
        if (this.pack.value.IsStarterPack())
        {
            ViewControllerReferencer.PackContentsViewController.pack.value = this.pack.value;
            ViewControllerReferencer.SelectionViewController.NavigationController.PushViewController(
                ViewControllerReferencer.PackContentsViewController
            );
        }
        else
        {
            ViewControllerReferencer.SelectionViewController.OnPackPreviewButtonClick(this.pack.value);
        }
    }

    public void OnPress_PurchasePack()
    {
        string iap = (string)pack.value.iap;

        UnityEngine.Debug.LogError("iap:----->" + iap);
        PurchasePack(iap);
    }

    private void PurchasePack(string iap)
    {
        switch (iap)
        {
            case "com.thrillrush.robot":
                {
                    UnityCallSDK.Instance.MechanicalPack(() =>
                     {
                         UnityIAP.Purchase(iap, OnIAPPurchaseCallback);
                     });
                }
                break;
            case "com.thrillrush.unicorn":
                {
                    UnityCallSDK.Instance.BuyUnicornPack(() =>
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
        }
    }
    private void OnIAPPurchaseCallback(TransactionResult transactionResult)
    {
        if (transactionResult != TransactionResult.Succesfull)
        {
            UnityIAP.ShowErrorPopupForMessage(transactionResult);
            return;
        }

        string rewardsForPon = DataIAPPackModel.GetPackRewardString(pack.value.id);

        DataReward reward = new DataReward()
        {
            otherPrizes = rewardsForPon
        };

        SingleSceneSingleton<RewardManager>.Instance.Reward(
            RewardSource.IAPPack,
            reward,
            "Store",
            rewardsForPon,
            this.PurchaseCompleted);

        string pack_id = (string)pack.value.iap;

        UREvents.TrackBoughtItemInPopup(pack_id, "StarterPackPopup", PopupEventType.PreviewPopup);
        UREvents.TrackIAPPurchase(pack_id, "StarterPackPopup", "Pack Preview");

        this.SetData(string.Empty);
        ViewControllerReferencer.SelectionViewController.OnSelectSkinButtonClick();
    }

    private void PurchaseCompleted()
    {
        ViewControllerReferencer.SelectionViewController.OnSelectSkinButtonClick();
    }
}
