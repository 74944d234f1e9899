using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The starter pack teaser on the menus. The menus set isVisible where it may show; it shows
/// only while the starter pack is on offer, and opens the pack's contents screen when pressed.
/// </summary>
public class PackContentDisplay : MonoBehaviour
{
	[SerializeField] private GameObject container;
	[SerializeField] private TSEffectsGroup showEffect;
	[SerializeField] private TSEffectsGroup hideEffect;
	[SerializeField] private Text textPackTitle;
	[SerializeField] private Image imagePack;

	/// <summary>
	/// The screen the teaser sits on; its navigation controller opens the pack's contents.
	/// </summary>
	[SerializeField] private TSViewController ownerViewController;

	public readonly EventVariable<PackContentDisplay, bool> isVisible;

	private bool isShown;

	protected PackContentDisplay()
	{
		isVisible = new EventVariable<PackContentDisplay, bool>(this, false);
		isVisible.onValueChange += OnValueChanged_IsVisible;
	}

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	private void OnEnable()
	{
		UpdateShown();
	}

	private void OnValueChanged_IsVisible(bool oldValue, bool newValue)
	{
		UpdateShown();
	}

	private DataIAPPack GetStarterPack()
	{
		if (PlayerData == null || DataSheet == null)
		{
			return null;
		}
		return DataSheet.IAPPacks.GetById(PlayerData.Packs.StarterPackIndex());
	}

	private void UpdateShown()
	{
		DataIAPPack starterPack = null;
		bool shouldShow = isVisible.value && Singleton<GameController>.Instance.StarterPackIsAvailable();
		if (shouldShow)
		{
			starterPack = GetStarterPack();
			shouldShow = starterPack != null;
		}

		if (shouldShow)
		{
			if (textPackTitle != null)
			{
				textPackTitle.text = TSLocalization.GetTranslation(starterPack.titleKey);
			}
			if (imagePack != null)
			{
				imagePack.sprite = PackIcons.GetInstance().GetSpriteThumbByPack(starterPack);
			}
		}

		if (shouldShow == isShown)
		{
			return;
		}

		isShown = shouldShow;
		if (container != null && shouldShow)
		{
			container.SetActive(true);
		}

		TSEffectsGroup effect = shouldShow ? showEffect : hideEffect;
		if (effect != null)
		{
			effect.Play(true);
		}
		else if (container != null)
		{
			container.SetActive(shouldShow);
		}
	}

	public void OnPress_ShowPackContents()
	{
		DataIAPPack starterPack = GetStarterPack();
		if (!isShown || starterPack == null || ownerViewController == null || ownerViewController.NavigationController == null)
		{
			return;
		}

		if (ownerViewController.NavigationController.IsInTransition)
		{
			return;
		}

		PackContentsViewController packContentsViewController = ViewControllerReferencer.PackContentsViewController;
		packContentsViewController.pack.value = starterPack;
		ownerViewController.NavigationController.PushViewController(packContentsViewController, true);
	}
}
