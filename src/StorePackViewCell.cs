/*
 * Table cell that shows one store pack and runs its purchase. When the data changes, it fills the
 * contents line, title, prize count and price button. It also switches between the on-sale and
 * regular parts depending on whether the pack's limited-offer key is on cooldown. A successful
 * purchase grants the pack reward, tracks the purchase and reloads the table.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StorePackViewCell : DataDrivenEnhancedCell<StorePackViewCellData>
{
	[SerializeField]
	private PackContentsDoubleLine packContents;

	[SerializeField]
	private GameObject amountContainer;

	[SerializeField]
	private GameObject[] onSaleComponents;

	[SerializeField]
	private GameObject[] notOnSaleComponents;

	[SerializeField]
	private Text productTitleText;

	[SerializeField]
	private Text amountText;

	[SerializeField]
	private ProductPriceButton productPriceButton;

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

	protected override void OnValueChanged_Data(StorePackViewCellData oldValue, StorePackViewCellData newValue)
	{
		// A null value leaves the cell's current contents unchanged.
		if (newValue == null)
		{
			return;
		}
		packContents.SetData(new PackContentsLineData(newValue.pack));
		DataRewards byId = DataSheet.Rewards.GetById(newValue.pack.packRewardKey);
		// The banner count is the number of entries DatasheetSplit returns for the reward's
		// otherPrizes string; for example, three entries show 3.
		string datasheetCommaValues = (string)byId.rewardData.otherPrizes;
		string[] prizes = datasheetCommaValues.DatasheetSplit();
		productTitleText.text = TSLocalization.GetTranslation(newValue.pack.titleKey);
		amountContainer.SetActive(newValue.pack.shouldShowBanner);
		amountText.text = prizes.Length.ToString();
		// Being on cooldown is what selects the on-sale parts here. Null entries in either array
		// are skipped.
		if (PlayerData.CooldownTimes.IsOnCooldown(newValue.pack.limitedOfferKey))
		{
			int timeLeftInSecondsOnCooldown = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(newValue.pack.limitedOfferKey);
			DateTime dateTime = DateTime.Now.AddSeconds(timeLeftInSecondsOnCooldown);
			foreach (GameObject part in onSaleComponents)
			{
				if (part != null)
				{
					part.SetActive(value: true);
				}
			}
			foreach (GameObject part in notOnSaleComponents)
			{
				if (part != null)
				{
					part.SetActive(value: false);
				}
			}
		}
		else
		{
			foreach (GameObject part in onSaleComponents)
			{
				if (part != null)
				{
					part.SetActive(value: false);
				}
			}
			foreach (GameObject part in notOnSaleComponents)
			{
				if (part != null)
				{
					part.SetActive(value: true);
				}
			}
		}
		// The button gets OnPress_BuyPack as its press handler, so buying always uses this cell's
		// current data.
		productPriceButton.SetData(new ProductPriceButtonData(newValue.pack, OnPress_BuyPack));
		productPriceButton.SetIAPKey((string)newValue.pack.iap);
	}

	public void OnPress_BuyPack()
	{
		string iap = (string)data.pack.iap;
		Debug.LogError("iap:" + iap);
		// Each recognised IAP id goes through its own UnityCallSDK method, and the UnityIAP
		// purchase starts only when that method invokes the delegate. An id not listed here does
		// nothing.
		if (iap != null)
		{
			if (iap == "com.thrillrush.pink")
			{
				UnityCallSDK.Instance.BuyPinkPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
			else if (iap == "com.thrillrush.unicorn")
			{
				UnityCallSDK.Instance.BuyUnicornPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
			else if (iap == "com.thrillrush.robot")
			{
				UnityCallSDK.Instance.MechanicalPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
			else if (iap == "com.thrillrush.neonpack")
			{
				UnityCallSDK.Instance.BuyNeonPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
			else if (iap == "com.thrillrush.usapack")
			{
				UnityCallSDK.Instance.USAPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
			else if (iap == "com.thrillrush.lights")
			{
				UnityCallSDK.Instance.BuyLigntPack(delegate
				{
					UnityIAP.Purchase(iap, Callback_IAPPurchase);
				});
			}
		}
	}

	private void Callback_IAPPurchase(TransactionResult transactionResult)
	{
		// A TransactionResult of 0 counts as success. Any other value shows the error popup and
		// grants nothing.
		if (transactionResult != 0)
		{
			UnityIAP.ShowErrorPopupForMessage(transactionResult);
			return;
		}
		// The granted reward is built from the pack id's reward string, not from the datasheet
		// reward read when the data was set.
		string packRewardString = DataIAPPackModel.GetPackRewardString(data.pack.id);
		Debug.LogError("my专属log----packRewardString:-->" + packRewardString);
		DataReward reward = new DataReward
		{
			otherPrizes = packRewardString
		};
		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.IAPPack, reward, "Store");
		string text = (string)this.data.pack.iap;
		UREvents.TrackBoughtItemInPopup(text, "StarterPackPopup", PopupEventType.PreviewPopup);
		UREvents.TrackIAPPurchase(text, "StarterPackPopup", "Pack Preview");
		// Reloading the table refreshes the cells after a purchase.
		this.data.tableViewHandler.ReloadData();
	}
}
