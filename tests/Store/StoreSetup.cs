using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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

		/// <summary>
		/// Ends the tutorial as the game does when a step past its last one is shown: the player
		/// data is marked as played, so it is saved from then on.
		/// </summary>
		public static void FinishTutorial()
		{
			if (Tutorial.ShouldPlay || Tutorial.IsActive || !Player.didPlayTutorial)
			{
				Singleton<Tutorial>.Instance.ShowStep("store_tests_done", int.MaxValue);
			}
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
		/// The player data as last saved on this device.
		/// </summary>
		public static string SavedPlayerData()
		{
			return IOUtil.LoadText(DataManager.playerDataLocalFileName, DataManager.playerDataLocalSubPath);
		}

		/// <summary>
		/// The store is asked for the products once the tutorial is played, as on the next launch.
		/// </summary>
		public static void InitializeStore()
		{
			FinishTutorial();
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
			while (DaltavikAds.IsRewardedAdAvailable)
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
			Fill(component);
			return component;
		}

		/// <summary>
		/// A child object with the component, active.
		/// </summary>
		public static T Child<T>(Component parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Fills what the prefab holds under the component: every empty serialized reference to an
		/// engine object (a child object, a text, an image, an effects group...), every
		/// serializable field object (the engine never leaves those empty) and empty lists. The
		/// game's own components are left for the test to set.
		/// </summary>
		public static void Fill(object target)
		{
			Fill(target, target as Component, 0);
		}

		private static void Fill(object target, Component owner, int depth)
		{
			if (depth > 4)
			{
				return;
			}
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(field))
					{
						continue;
					}
					object value = field.GetValue(target);
					Type fieldType = field.FieldType;
					if (value is UnityEngine.Object && (UnityEngine.Object)value != null)
					{
						continue;
					}
					if (fieldType == typeof(GameObject))
					{
						field.SetValue(target, ChildObject(owner, field.Name));
					}
					else if (typeof(Component).IsAssignableFrom(fieldType) && IsPrefabPart(fieldType))
					{
						GameObject go = ChildObject(owner, field.Name);
						field.SetValue(target, go.GetComponent(fieldType) ?? go.AddComponent(fieldType));
					}
					else if (fieldType.IsArray && value == null)
					{
						field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
					}
					else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && value == null)
					{
						field.SetValue(target, Activator.CreateInstance(fieldType));
					}
					else if (IsSerializableObject(fieldType))
					{
						if (value == null)
						{
							value = Activator.CreateInstance(fieldType, true);
							field.SetValue(target, value);
						}
						Fill(value, owner, depth + 1);
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		/// <summary>
		/// Engine and UI parts and the screens' effects groups; not the game's own components.
		/// </summary>
		private static bool IsPrefabPart(Type type)
		{
			if (type.IsAbstract)
			{
				return false;
			}
			string space = type.Namespace ?? string.Empty;
			return space.StartsWith("UnityEngine", StringComparison.Ordinal) || type == typeof(TSEffectsGroup);
		}

		private static bool IsSerializableObject(Type type)
		{
			return type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(string)
				&& type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static GameObject ChildObject(Component owner, string name)
		{
			GameObject go = new GameObject(name);
			if (owner != null)
			{
				go.transform.SetParent(owner.transform, false);
			}
			return go;
		}

		#endregion
	}
}
