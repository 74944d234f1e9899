using System;
using TSGUI;
using Tests.Support;
using UnityEngine;

namespace Tests.Store
{
	/// <summary>
	/// What the store area's tests share: the player made ready to buy (tutorial played, money on
	/// hand, the app store asked for its products) and the screens' objects made as their prefabs
	/// would hold them.
	/// </summary>
	internal static class StoreSetup
	{
		public static PlayerData Player
		{
			get { return GameController.PlayerData; }
		}

		public static ParsedDataSheet Sheet
		{
			get { return GameController.DataSheet; }
		}

		public static void SetMoney(int gold, int diamonds)
		{
			Player.Currencies.currencyData.goldAmount = gold;
			Player.Currencies.currencyData.diamondAmount = diamonds;
		}

		public static int Gold
		{
			get { return Player.Currencies.currencyData.goldAmount; }
		}

		public static int Diamonds
		{
			get { return Player.Currencies.currencyData.diamondAmount; }
		}

		/// <summary>
		/// The player's rides, characters, bought packs, selections, try-outs and money as they are
		/// now; Dispose puts them back, so what a test bought stays out of the next test.
		/// </summary>
		public sealed class Belongings : IDisposable
		{
			private readonly string rides = JsonUtility.ToJson(Player.RideUnlocks);
			private readonly string characters = JsonUtility.ToJson(Player.CharacterUnlocks);
			private readonly string packs = JsonUtility.ToJson(Player.Packs);
			private readonly string rideSkin = JsonUtility.ToJson(Player.RideSkinSelections);
			private readonly string characterSkin = JsonUtility.ToJson(Player.CharacterSkinSelections);
			private readonly string tryOuts = JsonUtility.ToJson(Player.TryOuts);
			private readonly int gold = Gold;
			private readonly int diamonds = Diamonds;

			public void Dispose()
			{
				Player.RideUnlocks = JsonUtility.FromJson<PlayerRideUnlockModel>(rides);
				Player.CharacterUnlocks = JsonUtility.FromJson<PlayerCharacterUnlockModel>(characters);
				Player.Packs = JsonUtility.FromJson<PlayerPackDataModel>(packs);
				Player.RideSkinSelections = JsonUtility.FromJson<PlayerSkinSelectionModel>(rideSkin);
				Player.CharacterSkinSelections = JsonUtility.FromJson<PlayerSkinSelectionModel>(characterSkin);
				Player.TryOuts = JsonUtility.FromJson<PlayerTryOutModel>(tryOuts);
				SetMoney(gold, diamonds);
			}
		}

		/// <summary>
		/// The store is asked for the products once the tutorial is played, as on the next launch.
		/// </summary>
		public static void InitializeStore()
		{
			PlayerSetup.FinishTutorial();
			if (!UnityIAP.IsInitialized)
			{
				Singleton<UnityIAP>.Instance.ReInitialize();
				Assert(EngineLoop.RunUntil(() => UnityIAP.IsInitialized, 50), "the app store answered");
			}
		}

		/// <summary>
		/// No rewarded ad is left ready from elsewhere: the next one is watched only when the test
		/// makes it so.
		/// </summary>
		public static void NoAdReady()
		{
			while (DaltavikAds.StandInIsRewardedAdAvailable)
			{
				DaltavikAds.ShowRewardedAd(null);
			}
			EngineLoop.Step();
		}

		/// <summary>
		/// The main menu scene loaded anew: what earlier tests left in the scene is gone, the
		/// game's services stay.
		/// </summary>
		public static void FreshMenuScene()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
			NoAdReady();
		}

		/// <summary>
		/// Runs frames until the navigation controller has finished its change.
		/// </summary>
		public static void Settle(TSNavigationController navigation)
		{
			EngineLoop.Step();
			Assert(EngineLoop.RunUntil(() => !navigation.IsInTransition, 200), "the navigation finished");
		}

		private static void Assert(bool condition, string what)
		{
			if (!condition)
			{
				throw new InvalidOperationException("Setup failed: " + what);
			}
		}

		#region Objects as their prefabs hold them

		/// <summary>
		/// An inactive object with the component (under parent when given), its engine and UI
		/// references filled; activate it once the game's references are set.
		/// </summary>
		public static T Make<T>(string name, Component parent = null) where T : Component
		{
			T component = Scene.Create<T>(name);
			if (parent != null)
			{
				component.transform.SetParent(parent.transform, false);
			}
			Prefab.Fill(component);
			return component;
		}

		/// <summary>
		/// A child object with the component, active.
		/// </summary>

		#endregion
	}
}
