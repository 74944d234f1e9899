using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cell of a pack in the selection table: its thumbnail, title and number of items, the sale
/// banner while its limited offer runs or it shows an old price, and the highlight of packs that
/// ask for it. Pressing it opens the pack's popup on the selection screen.
/// </summary>
public class PackCell : DataDrivenEnhancedCell<DataIAPPack>
{
	private const float MIN_CLICK_INTERVAL = 0.2f;

	/// <summary>
	/// Shared by all cells, so quick taps on two cells count once.
	/// </summary>
	private static float lastClickTimeStamp;

	[SerializeField] private Image imagePack;
	[SerializeField] private Text textTitle;
	[SerializeField] private Text textAmountBannerValue;
	[SerializeField] private GameObject imageAmountBanner;
	[SerializeField] private GameObject onSaleBanner;
	[SerializeField] private PackHighlightEffect highlightEffect;

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	protected override void OnValueChanged_Data(DataIAPPack oldValue, DataIAPPack newValue)
	{
		if (newValue == null || DataSheet == null)
		{
			return;
		}

		if (textTitle != null)
		{
			textTitle.text = TSLocalization.GetTranslation(newValue.titleKey);
		}

		if (imagePack != null)
		{
			imagePack.sprite = PackIcons.GetInstance().GetSpriteThumbByPack(newValue);
			imagePack = PackIcons.GetInstance().UpdateMaterialOfImageWithPack(imagePack, newValue);
		}

		if (imageAmountBanner != null)
		{
			imageAmountBanner.SetActive(newValue.shouldShowBanner);
		}

		if (textAmountBannerValue != null)
		{
			// The number of items followed by a times sign, e.g. "3×".
			textAmountBannerValue.text = DataSheet.IAPPacks.GetPackContentCount(newValue.id) + "×";
		}

		bool isLimitedOffer = DataSheet.IAPPacks.PackIsOnCooldown(newValue);
		if (onSaleBanner != null)
		{
			onSaleBanner.SetActive(isLimitedOffer || !string.IsNullOrEmpty((string)newValue.iapOldPrice));
		}

		if (highlightEffect != null)
		{
			highlightEffect.enabled = newValue.highlightCell && isLimitedOffer;
		}
	}

	public void OnCellClicked()
	{
		// Unscaled time, so taps still count while the game is paused.
		if (data == null || Time.unscaledTime - lastClickTimeStamp < MIN_CLICK_INTERVAL)
		{
			return;
		}
		lastClickTimeStamp = Time.unscaledTime;

		SelectionViewController selectionViewController = ViewControllerReferencer.SelectionViewController;
		string identifier = new DataSelectablePack(data.id).identifier;
		selectionViewController.currentViewingPackIdentifier = identifier;
		selectionViewController.ShowPackView(data.id, identifier);
	}
}
