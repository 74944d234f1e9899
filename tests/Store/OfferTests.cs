using System.Collections.Generic;
using AppStore;
using SelriNex.Unity.Base.Implementations;
using TSGUI;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Store
{
	/// <summary>
	/// The offers the game shows or keeps hidden: the VIP subscription, the starter packs, the
	/// special offers after a race, and the purchase that removes the ads.
	/// </summary>
	[Collection("Game")]
	public class OfferTests
	{
		public OfferTests(GameFixture fixture)
		{
			StoreSetup.InitializeStore();
		}

		private static void SetRemote(string key, object value)
		{
			RemoteSettings.StandInSetValues(new Dictionary<string, object> { { key, value } });
		}

		/// <summary>
		/// This build (Android, not the iOS PRO build) offers no VIP anywhere; a subscription that
		/// the store reports still counts, and only until it expires.
		/// </summary>
		[Fact]
		public void VipSubscription_IsNotOfferedByThisBuild_AndABoughtOneCountsOnlyUntilItExpires()
		{
			SetRemote("ShowVIP", true);
			try
			{
				Assert.False(RemoteSettingsUtil.ShouldShowVIP);
				Assert.False(StoreSetup.Player.ShouldShowVIP);
				StoreScene store = StoreScene.Open();
				store.Push((int)StoreTabType.Diamonds);
				Assert.DoesNotContain(store.Rows, r => r.storeCellType == "vip");
				SelectionScene packs = SelectionScene.Open(SelectionType.IAPPack);
				Assert.DoesNotContain(packs.Listed(), id => id == new DataSelectableVIP().identifier);

				SubscriptionPopupViewController popup = StoreSetup.Make<SubscriptionPopupViewController>("PopupVIPSubscription");
				popup.gameObject.SetActive(true);
				Assert.False(popup.IsAllowedToShow);

				// Its weekly button, paid at the store.
				StoreSetup.Player.purchasedAnyIAP.value = false;
				AppStoreService.StandInPayNextPurchase();
				popup.OnPress_WeeklySubscription();
				EngineLoop.StandInRun(5);
				Assert.True(StoreSetup.Player.HasVIPSubscription);
				Assert.Equal(VIPVersion.IAP_RIDES_AND_WORLDS, StoreSetup.Player.VIPVersion);
				Assert.False(GameController.ShouldShowBanners);
				Assert.False(Scene.Get<GameObject>(popup, "purchasingOverlayGameObject").activeSelf);

				AppStoreService.StandInExpireSubscription(URIAPIds.SubscriptionWeekly);
				UnityIAP.ForceSubscriptionCheck();
				Assert.False(StoreSetup.Player.HasVIPSubscription);
				Assert.True(GameController.ShouldShowBanners);
			}
			finally
			{
				AppStoreService.StandInExpireSubscription(URIAPIds.SubscriptionWeekly);
				UnityIAP.ForceSubscriptionCheck();
				StoreSetup.Player.purchasedAnyIAP.value = false;
				StoreSetup.Player.vipVersion = -1;
				SetRemote("ShowVIP", false);
			}
		}

		/// <summary>
		/// The starter pack of the player's sex is offered until it is bought; a paid purchase
		/// gives its ride, and the pack is offered no more.
		/// </summary>
		[Fact]
		public void StarterPack_IsOfferedUntilBought_ThenItsRideIsOwned()
		{
			SetRemote("StarterPackOfferEnabledForAllCountries", true);
			Sex sex = StoreSetup.Player.FirstChosenCharacterSex;
			StoreSetup.Belongings belongings = new StoreSetup.Belongings();
			try
			{
				StoreSetup.Player.FirstChosenCharacterSex = Sex.Male;
				int starter = (int)PackType.StarterPackM;
				Assert.Equal(starter, StoreSetup.Player.Packs.StarterPackIndex());
				Assert.True(Singleton<GameController>.Instance.StarterPackIsAvailable());
				Assert.Equal(new[] { starter }, StoreSetup.Sheet.IAPPacks.GetActivePacksIdsForType(PackType.Other));
				Assert.False(StoreSetup.Player.RideUnlocks.HasUnlocked("RI_Quad"));

				SelectionScene s = SelectionScene.Open(SelectionType.IAPPack);
				s.View.ShowPackView(starter, "pack" + starter);
				EngineLoop.StandInRun(2);
				AppStoreService.StandInPayNextPurchase();
				s.PackView.OnPurchaseButtonClick();
				EngineLoop.StandInRun(5);

				Assert.True(StoreSetup.Player.Packs.DidBuyPack(starter));
				Assert.True(StoreSetup.Player.RideUnlocks.HasUnlocked("RI_Quad"));
				Assert.False(Singleton<GameController>.Instance.StarterPackIsAvailable());
				Assert.Empty(StoreSetup.Sheet.IAPPacks.GetActivePacksIdsForType(PackType.Other));
			}
			finally
			{
				belongings.Dispose();
				StoreSetup.Player.purchasedAnyIAP.value = false;
				StoreSetup.Player.FirstChosenCharacterSex = sex;
				SetRemote("StarterPackOfferEnabledForAllCountries", false);
			}
		}

		private static ResultsSpecialOfferViewController OpenSpecialOffers(IAPInstantBuyCurrencyPopupView instantBuy)
		{
			ResultsSpecialOfferViewController offers = StoreSetup.Make<ResultsSpecialOfferViewController>("ResultsSpecialOffer");
			List<GiftPanel> panels = Scene.Get<List<GiftPanel>>(offers, "giftPanels");
			foreach (SpecialOfferTier tier in new[] { SpecialOfferTier.Tier1, SpecialOfferTier.Tier2, SpecialOfferTier.Tier3 })
			{
				GiftPanel panel = new GiftPanel();
				Prefab.Fill(panel);
				panel.GiftTierType = tier;
				panels.Add(panel);
			}
			Scene.Set(offers, "instantBuyCurrencyPopup", instantBuy);
			TSNavigationController navigation = StoreSetup.Make<TSNavigationController>("ResultsNavigation");
			Scene.Set(navigation, "rootViewController", offers);
			navigation.gameObject.SetActive(true);
			StoreSetup.Settle(navigation);
			EngineLoop.StandInRun(3);
			return offers;
		}

		/// <summary>
		/// The first tier offers gold or diamonds from the sheet's weighted rows; the second and
		/// third offer the next locked character and ride that no pack sells: the girl (her pack is
		/// for girls), and no ride (each locked ride is in a pack the boy is offered). A gift bought
		/// is given once and its panel hides.
		/// </summary>
		[Fact]
		public void SpecialOffers_ShowTheCurrencyGiftAndTheNextLockedCharacter_AndGiveABoughtGiftOnce()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Character);
			StoreSetup.SetMoney(2000, 10);
			ResultsSpecialOfferViewController offers = OpenSpecialOffers(s.InstantBuy);
			List<GiftPanel> panels = Scene.Get<List<GiftPanel>>(offers, "giftPanels");

			Dictionary<SpecialOfferTier, DataSpecialOffer> tiers = Scene.Get<Dictionary<SpecialOfferTier, DataSpecialOffer>>(offers, "tierDictionary");
			Assert.True(panels[0].ParentObj.activeSelf);
			Assert.True(panels[1].ParentObj.activeSelf);
			Assert.False(panels[2].ParentObj.activeSelf);
			Assert.Equal("CH_Girl", (string)tiers[SpecialOfferTier.Tier2].RewardData.otherPrizes);
			DataSpecialOffer gift = tiers[SpecialOfferTier.Tier1];
			bool isGold = gift.RewardData.goldAmount != 0;
			// The sheet: 500 gold for 5 diamonds, or 5 diamonds for 1000 gold.
			Assert.Equal(isGold ? "500" : "5", panels[0].AmountText.text);
			Assert.Equal(isGold ? "5" : "1000", panels[0].CostText.text);

			// No ad to watch: nothing is given.
			offers.OnClickedWatchAd(0);
			EngineLoop.StandInRun(3);
			Assert.Equal(2000, StoreSetup.Gold);
			Assert.Equal(10, StoreSetup.Diamonds);

			offers.OnClickedBuy(0);
			EngineLoop.StandInRun(3);
			Assert.Equal(isGold ? 2500 : 1000, StoreSetup.Gold);
			Assert.Equal(isGold ? 5 : 15, StoreSetup.Diamonds);
			Assert.False(panels[0].ParentObj.activeSelf);
		}

		[Fact]
		public void SpecialOffer_ShortOfTheCost_OffersTheInstantBuyPopup_AndGivesNothing()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Character);
			StoreSetup.SetMoney(0, 0);
			ResultsSpecialOfferViewController offers = OpenSpecialOffers(s.InstantBuy);
			List<GiftPanel> panels = Scene.Get<List<GiftPanel>>(offers, "giftPanels");

			offers.OnClickedBuy(0);
			EngineLoop.StandInRun(3);
			Assert.Equal(0, StoreSetup.Gold);
			Assert.Equal(0, StoreSetup.Diamonds);
			Assert.True(s.InstantBuy.IsShowing);
			Assert.True(panels[0].ParentObj.activeSelf);
		}

		/// <summary>
		/// The remove-ads button hides itself for good; what it calls buys the no-ads product at
		/// the store, and only a paid purchase takes the banners away.
		/// </summary>
		[Fact]
		public void RemoveAds_ButtonStaysHidden_APaidPurchaseHidesTheBanners_AnUnpaidOneKeepsThem()
		{
			SelectionScene s = SelectionScene.Open(SelectionType.Character);
			StoreSetup.Player.purchasedAnyIAP.value = false;
			DisableAdsButton button = StoreSetup.Make<DisableAdsButton>("DisableAdsButton");
			Scene.Set(button, "iapPurchase", s.InstantBuy);
			button.gameObject.SetActive(true);
			Assert.False(button.gameObject.activeSelf);
			try
			{
				DaltavikAds.ShowBanner(DaltavikUnityImplementationBase.BannerPosition.BOTTOM, DaltavikUnityImplementationBase.BannerAdSize.SMART_BANNER);
				UnityCallSDK.Instance.ReOpenBanner();
				Assert.True(GameController.ShouldShowBanners);

				button.OnPress_DisableAds();
				EngineLoop.StandInRun(3);
				Assert.True(GameController.ShouldShowBanners);
				Assert.True(DaltavikAds.StandInIsBannerShown);
				Assert.True(UnityCallSDK.Instance.StandInIsBannerShown);

				AppStoreService.StandInPayNextPurchase();
				button.OnPress_DisableAds();
				EngineLoop.StandInRun(3);
				Assert.Equal(URIAPIds.NoAdsProduct + " (paid)", AppStoreService.StandInPurchases[AppStoreService.StandInPurchases.Count - 1].ToString());
				Assert.False(GameController.ShouldShowBanners);
				Assert.False(DaltavikAds.StandInIsBannerShown);
				Assert.False(UnityCallSDK.Instance.StandInIsBannerShown);
				Assert.False(button.gameObject.activeSelf);
			}
			finally
			{
				StoreSetup.Player.purchasedAnyIAP.value = false;
				DaltavikAds.HideBanner();
			}
		}
	}
}
