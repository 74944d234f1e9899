using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup of one pack: its banner, title and contents, with either a preview button (for
/// packs with an animated preview) or the buttons that buy it. A paid purchase grants the pack
/// through the RewardManager; an unpaid one grants nothing and leaves the popup open.
/// </summary>
public class IAPPackView : EffectsPopup
{
	[Serializable]
	public class PurchaseButton
	{
		public GameObject gameObject;
		public Text currentPrice;
		public Text oldPrice;

		/// <summary>
		/// Texts that are not assigned are skipped.
		/// </summary>
		public void SetTexts(string currentPriceText, string oldPriceText)
		{
			if (currentPrice != null)
			{
				currentPrice.text = currentPriceText;
			}

			if (oldPrice != null)
			{
				oldPrice.text = oldPriceText;
			}
		}
	}

	private const float REFRESH_INTERVAL = 0.2f;

	[Header("Buttons")]
	[SerializeField] private PurchaseButton purchaseButtonNormal;
	[SerializeField] private PurchaseButton purchaseButtonSale;
	[SerializeField] private GameObject previewButtonObject;

	[Header("Texts")]
	[SerializeField] private Text titleText;
	[SerializeField] private Text flavorText;
	[SerializeField] private Text limitedOfferTimeText;

	[Header("Misc objects")]
	[SerializeField] private Image packImage;
	[SerializeField] private PackContentsDoubleLine packContents;
	[SerializeField] private GameObject limitedOfferContainer;
	[SerializeField] private GameObject objectPurchasingOverlay;

	private DataIAPPack pack;
	private string location = string.Empty;
	private bool isShowingPreviewButton;
	private bool isShowingLimitedOffer;
	private bool isPurchasing;
	private float refreshCooldown;
	private Action onPreview;
	private Action onPurchased;
	private Action onClose;

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	#region Showing and hiding

	/// <summary>
	/// Shows the pack with a preview button; onPreview runs when it is pressed (and opens
	/// the preview of the item the player was looking at, selectedIdentifier).
	/// </summary>
	public void ShowPreviewButton(int packId, string location, string selectedIdentifier, Action onPreview, Action onClose)
	{
		Show(packId, location, true, onPreview, null, onClose);
	}

	/// <summary>
	/// Shows the pack with its purchase buttons; onPurchased runs once a paid purchase's reward has
	/// been shown. selectedIdentifier is the item the player was looking at.
	/// </summary>
	public void ShowPurchaseButton(int packId, string location, string selectedIdentifier, Action onPurchased, Action onClose)
	{
		Show(packId, location, false, null, onPurchased, onClose);
	}

	private void Show(int packId, string location, bool showPreviewButton, Action onPreview, Action onPurchased, Action onClose)
	{
		DataIAPPack shownPack = DataSheet == null ? null : DataSheet.IAPPacks.GetById(packId);
		if (shownPack == null)
		{
			Debug.LogErrorFormat("IAPPackView: no pack with id {0}, the pack popup is not shown.", packId);
			return;
		}

		pack = shownPack;
		this.location = location ?? string.Empty;
		isShowingPreviewButton = showPreviewButton;
		this.onPreview = onPreview;
		this.onPurchased = onPurchased;
		this.onClose = onClose;

		UpdateValues();
		ShowPopup();
	}

	public override void Hide()
	{
		base.Hide();
		isShowingLimitedOffer = false;
	}

	/// <summary>
	/// Switches the popup off at once, without out-effects or onClose.
	/// </summary>
	public void DisableGameObject()
	{
		IsShowing = false;
		isShowingLimitedOffer = false;
		gameObject.SetActive(false);
	}

	#endregion

	#region Values

	private void UpdateValues()
	{
		ShowPackDetails(pack, titleText, flavorText, packImage, packContents);

		isShowingLimitedOffer = pack.IsLimitedOfferRunning;
		if (limitedOfferContainer != null)
		{
			limitedOfferContainer.SetActive(isShowingLimitedOffer);
		}
		refreshCooldown = 0f;

		UpdateButtons();
	}

	/// <summary>
	/// Shows the pack's title, its flavor text (hidden when it has none), its banner and its
	/// contents; parts that are not assigned are skipped.
	/// </summary>
	public static void ShowPackDetails(DataIAPPack pack, Text titleText, Text flavorText, Image packImage, PackContentsDoubleLine packContents)
	{
		if (titleText != null)
		{
			titleText.text = TSLocalization.GetTranslation(pack.titleKey);
		}

		if (flavorText != null)
		{
			bool hasFlavor = !string.IsNullOrEmpty(pack.flavorTextKey);
			flavorText.gameObject.SetActive(hasFlavor);
			if (hasFlavor)
			{
				flavorText.text = TSLocalization.GetTranslation(pack.flavorTextKey);
			}
		}

		if (packImage != null)
		{
			packImage.sprite = PackIcons.GetInstance().GetSpriteBannerByPackId(pack);
			PackIcons.GetInstance().UpdateMaterialOfImageWithPack(packImage, pack);
		}

		if (packContents != null)
		{
			packContents.SetData(new PackContentsLineData(pack));
		}
	}

	/// <summary>
	/// The preview button, or the purchase buttons: the sale one while the limited offer runs.
	/// </summary>
	private void UpdateButtons()
	{
		if (previewButtonObject != null)
		{
			previewButtonObject.SetActive(isShowingPreviewButton);
		}

		bool showSale = !isShowingPreviewButton && isShowingLimitedOffer;
		bool showNormal = !isShowingPreviewButton && !isShowingLimitedOffer;
		string buyText = TSLocalization.GetTranslation("common_buy_btn");

		if (purchaseButtonNormal != null)
		{
			if (purchaseButtonNormal.gameObject != null)
			{
				purchaseButtonNormal.gameObject.SetActive(showNormal);
			}
			purchaseButtonNormal.SetTexts(buyText, string.Empty);
		}

		if (purchaseButtonSale != null)
		{
			if (purchaseButtonSale.gameObject != null)
			{
				purchaseButtonSale.gameObject.SetActive(showSale);
			}
			purchaseButtonSale.SetTexts(buyText, string.Empty);
		}
	}

	private void Update()
	{
		if (!isShowingLimitedOffer || pack == null)
		{
			return;
		}

		if (refreshCooldown > 0f)
		{
			refreshCooldown -= Time.unscaledDeltaTime;
			return;
		}
		refreshCooldown = REFRESH_INTERVAL;

		int secondsLeft = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(pack.limitedOfferKey);
		if (secondsLeft < 1)
		{
			// The offer ended: the pack sells at its normal price again.
			isShowingLimitedOffer = false;
			if (limitedOfferContainer != null)
			{
				limitedOfferContainer.SetActive(false);
			}
			UpdateButtons();
			return;
		}

		if (limitedOfferTimeText != null)
		{
			limitedOfferTimeText.text = secondsLeft < 3600 ? TimeToStringUtil.SecondsToStringMMSS(secondsLeft) : TimeToStringUtil.SecondsToStringHHMMSS(secondsLeft);
		}
	}

	#endregion

	#region Buttons

	public void OnCloseRequest()
	{
		if (isPurchasing)
		{
			return;
		}

		if (onClose != null)
		{
			onClose();
		}
		Hide();
	}

	public void OnPreviewButtonClick()
	{
		Action preview = onPreview;
		Hide();
		if (preview != null)
		{
			preview();
		}
	}

	public void OnPurchaseButtonClick()
	{
		if (pack == null || isPurchasing)
		{
			return;
		}

		isPurchasing = true;
		SetPurchasingOverlay(true);
		UnityIAP.Purchase(pack.GetNewIAPPrice(), OnIAPPurchaseCallback);
	}

	/// <summary>
	/// A failed or cancelled purchase shows its error and keeps the popup open.
	/// </summary>
	private void OnIAPPurchaseCallback(TransactionResult transactionResult)
	{
		isPurchasing = false;
		SetPurchasingOverlay(false);

		if (transactionResult != TransactionResult.Succesfull)
		{
			UnityIAP.ShowErrorPopupForMessage(transactionResult);
			return;
		}

		string packReward = DataIAPPackModel.GetPackRewardString(pack.id);
		DataReward reward = new DataReward
		{
			otherPrizes = packReward
		};

		UREvents.TrackBoughtItemInPopup((string)pack.iap, location, PopupEventType.PreviewPopup);
		UREvents.TrackIAPPurchase(pack.GetNewIAPPrice(), location, DaltavikWalletUtil.Location_IAPPackView);
		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, reward, location, packReward, onPurchased);

		Hide();
	}

	private void SetPurchasingOverlay(bool active)
	{
		if (objectPurchasingOverlay != null)
		{
			objectPurchasingOverlay.SetActive(active);
		}
	}

	#endregion
}
