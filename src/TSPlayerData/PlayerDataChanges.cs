namespace TSPlayerData
{
	/// <summary>
	/// Ends a change of the player's data: the wallet changes queued under its reason are sent, the
	/// player data is saved, and the currency listeners hear the new balances.
	/// </summary>
	public static class PlayerDataChanges
	{
		/// <summary>
		/// uploadNow also sends the player data to the server at once (for paid purchases, which
		/// must not be lost).
		/// </summary>
		public static void Commit(string walletReason, bool uploadNow)
		{
			if (!string.IsNullOrEmpty(walletReason))
			{
				DaltavikWalletUtil.SendWalletEvent(walletReason);
			}

			PlayerData playerData = GameController.PlayerData;
			if (playerData == null)
			{
				return;
			}

			GameController.Instance.SavePlayerData(uploadNow);
			playerData.Currencies.RaiseUpdateCurrencyEventManually();
		}
	}
}
