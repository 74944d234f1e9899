using System;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// A screen that writes down the events its navigation controller raises, in order.
	/// </summary>
	public class RecordingViewController : TSViewController
	{
		public readonly List<string> Events = new List<string>();

		public override void ViewWillAppear(bool animated)
		{
			Events.Add("WillAppear");
		}

		public override void ViewDidAppear(bool animated)
		{
			Events.Add("DidAppear");
		}

		public override void ViewWillDisappear(bool animated)
		{
			Events.Add("WillDisappear");
		}

		public override void ViewDidDisappear(bool animated)
		{
			Events.Add("DidDisappear");
		}
	}

	/// <summary>
	/// Scene objects the UI tests make as a scene file would hold them.
	/// </summary>
	public static class UiScene
	{
		/// <summary>
		/// Loads the main menu scene again, so the scene objects earlier tests left are gone.
		/// </summary>
		public static void FreshMenuScene()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(Constants.C_SCENE_MAINMENU);
			EngineLoop.Step();
		}

		/// <summary>
		/// A mixer asset, as the scene references it.
		/// </summary>
		public static UnityEngine.Audio.AudioMixer Mixer()
		{
			return (UnityEngine.Audio.AudioMixer)Activator.CreateInstance(typeof(UnityEngine.Audio.AudioMixer), true);
		}

		/// <summary>
		/// The scene's popup controller with the popups it lists, each named by its identifier.
		/// </summary>
		public static PopupController Popups(params PopupViewController[] popups)
		{
			PopupController controller = Tests.Support.Scene.Create<PopupController>("PopupController");
			Tests.Support.Scene.Set(controller, "popups", new List<PopupViewController>(popups));
			controller.gameObject.SetActive(true);
			return controller;
		}

		public static T Popup<T>(string identifier) where T : PopupViewController
		{
			T popup = Tests.Support.Scene.Create<T>(identifier);
			Tests.Support.Scene.Set(popup, "popupData", new PopupData());
			return popup;
		}

		/// <summary>
		/// Runs frames until the popup's transition in is over.
		/// </summary>
		public static void UntilShown(PopupViewController popup)
		{
			Assert.True(EngineLoop.RunUntil(() => popup.IsShowing && !popup.IsInTransition, 200), popup.name + " did not show");
			EngineLoop.StandInRun(2);
		}

		/// <summary>
		/// An inactive screen, as the screens below the top of a navigation stack are.
		/// </summary>
		public static T View<T>(string name) where T : TSViewController
		{
			return Tests.Support.Scene.Create<T>(name);
		}

		/// <summary>
		/// An active navigation controller with its root screen, started (root shown).
		/// </summary>
		public static TSNavigationController Navigation(TSViewController root, bool queueing = false)
		{
			TSNavigationController navigation = Tests.Support.Scene.Create<TSNavigationController>("Navigation");
			Tests.Support.Scene.Set(navigation, "rootViewController", root);
			navigation.allowTransitionQueueing = queueing;
			navigation.gameObject.SetActive(true);
			Settle(navigation);
			return navigation;
		}

		/// <summary>
		/// Runs frames until the controller's transitions are over.
		/// </summary>
		public static void Settle(TSNavigationController navigation)
		{
			EngineLoop.Step();
			Assert.True(EngineLoop.RunUntil(() => !navigation.IsInTransition, 200), "the transition did not end");
			EngineLoop.Step();
		}
	}
}
