using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen that lists what a pack holds and sells it. Callers set pack before pushing it; a
/// paid purchase grants the pack through the RewardManager and closes the screen once the reward
/// has been shown.
/// </summary>
public class PackContentsViewController : TSViewController
{
	[Header("Texts")]
	[SerializeField] private Text textPackTitle;
	[SerializeField] private Text textFlavor;

	[Header("Contents")]
	[SerializeField] private Image imagePack;
	[SerializeField] private PackContentsDoubleLine packContents;
	[SerializeField] private ProductPriceButton productPriceButton;

	[Header("Misc")]
	[SerializeField] private GameObject objectPurchasingOverlay;

	public readonly EventVariable<PackContentsViewController, DataIAPPack> pack;

	private bool isPurchasing;

	protected PackContentsViewController()
	{
		pack = new EventVariable<PackContentsViewController, DataIAPPack>(this, null);
		pack.onValueChange += OnValueChanged_Pack;
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		SetPurchasingOverlay(false);
		UpdateValues(pack.value);
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		UREvents.SetCurrentScreen("Pack Contents");
	}

	public override void Back()
	{
		// No leaving while the store handles a purchase.
		if (isPurchasing)
		{
			return;
		}

		base.Back();
	}

	private void OnValueChanged_Pack(DataIAPPack oldValue, DataIAPPack newValue)
	{
		UpdateValues(newValue);
	}

	private void UpdateValues(DataIAPPack shownPack)
	{
		if (shownPack == null)
		{
			return;
		}

		IAPPackView.ShowPackDetails(shownPack, textPackTitle, textFlavor, imagePack, packContents);

		if (productPriceButton != null)
		{
			productPriceButton.SetData(new ProductPriceButtonData(shownPack, OnPurchaseButtonClick));
			productPriceButton.SetIAPKey(shownPack.GetNewIAPPrice());
		}
	}

	public void OnPurchaseButtonClick()
	{
		DataIAPPack shownPack = pack.value;
		if (shownPack == null || isPurchasing)
		{
			return;
		}

		isPurchasing = true;
		SetPurchasingOverlay(true);
		UnityIAP.Purchase(shownPack.GetNewIAPPrice(), OnIAPPurchaseCallback);
	}

	public void OnCloseButtonClick()
	{
		Back();
	}

	private void OnIAPPurchaseCallback(TransactionResult transactionResult)
	{
		isPurchasing = false;
		SetPurchasingOverlay(false);

		DataIAPPack boughtPack = pack.value;
		if (transactionResult != TransactionResult.Succesfull)
		{
			UnityIAP.ShowErrorPopupForMessage(transactionResult);
			return;
		}

		string packReward = DataIAPPackModel.GetPackRewardString(boughtPack.id);
		DataReward reward = new DataReward
		{
			otherPrizes = packReward
		};

		string iap = boughtPack.GetNewIAPPrice();
		UREvents.TrackIAPPurchase(iap, DaltavikWalletUtil.Location_PackPreview, DaltavikWalletUtil.Location_PackPreview);
		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, reward, DaltavikWalletUtil.Location_PackPreview, packReward, Back);
	}

	private void SetPurchasingOverlay(bool active)
	{
		if (objectPurchasingOverlay != null)
		{
			objectPurchasingOverlay.SetActive(active);
		}
	}
}
