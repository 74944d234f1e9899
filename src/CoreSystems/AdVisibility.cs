namespace CoreSystems
{
	/// <summary>
	/// Which kinds of ads a player is shown. No ads at all while no player data is loaded or when
	/// the ad server has switched ads off for the user.
	/// </summary>
	public static class AdVisibility
	{
		/// <summary>
		/// Banners are shown only to players who have bought nothing and hold no VIP subscription.
		/// </summary>
		public static bool ShouldShowBanners(PlayerData playerData)
		{
			if (playerData == null || DaltavikHelper.UserHasNoAdsSetting())
			{
				return false;
			}
			return !playerData.purchasedAnyIAP.value && !playerData.HasVIPSubscription;
		}

		/// <summary>
		/// Rewarded ads are offered to every player, except to players who have bought something
		/// while the remote setting IAPPlayersAreAbleToSeeRewardAds is off.
		/// </summary>
		public static bool ShouldShowRewardAds(PlayerData playerData)
		{
			if (playerData == null || DaltavikHelper.UserHasNoAdsSetting())
			{
				return false;
			}
			return !playerData.purchasedAnyIAP.value || RemoteSettingsUtil.iapPlayersAreAbleToSeeRewardsAds;
		}
	}
}
