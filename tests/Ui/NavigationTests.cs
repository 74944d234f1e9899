using TSGUI;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// The screen stack: pushes and pops with their events in order, changes asked for during a
	/// transition, navigation controllers pushed on others.
	/// </summary>
	[Collection("Game")]
	public class NavigationTests
	{
		[Fact]
		public void Push_ShowsTheScreenWithItsEventsInOrder_BackReturns_AndAPushMidTransitionIsQueuedOrRefused()
		{
			using (GameLog log = new GameLog())
			{
				UiScene.FreshMenuScene();
				RecordingViewController menu = UiScene.View<RecordingViewController>("Menu");
				RecordingViewController shop = UiScene.View<RecordingViewController>("Shop");
				RecordingViewController settings = UiScene.View<RecordingViewController>("Settings");
				TSNavigationController navigation = UiScene.Navigation(menu);
				Assert.Equal(new[] { "WillAppear", "DidAppear" }, menu.Events);
				menu.Events.Clear();

				navigation.PushViewController(shop, true);
				// The push runs over frames: the shop is up at once, its DidAppear comes at the end.
				Assert.True(navigation.IsInTransition);
				Assert.True(shop.gameObject.activeSelf);
				Assert.Equal(new[] { "WillAppear" }, shop.Events);
				Assert.Equal(new[] { "WillDisappear" }, menu.Events);

				// Not queueing: a second push now is refused.
				Assert.Null(navigation.PushViewController(settings, true));
				Assert.True(log.Contains("push Settings refused"));

				UiScene.Settle(navigation);
				Assert.Equal(new[] { "WillAppear", "DidAppear" }, shop.Events);
				Assert.Equal(new[] { "WillDisappear", "DidDisappear" }, menu.Events);
				Assert.False(menu.gameObject.activeSelf);
				Assert.Same(shop, navigation.TopViewController);
				Assert.Same(navigation, shop.NavigationController);
				Assert.Empty(settings.Events);

				// Queueing: the push waits for the running pop, then runs.
				navigation.allowTransitionQueueing = true;
				menu.Events.Clear();
				shop.Back();
				Assert.True(navigation.IsInTransition);
				Assert.NotNull(navigation.PushViewController(settings, true));
				Assert.Empty(settings.Events);
				UiScene.Settle(navigation);
				Assert.Same(settings, navigation.TopViewController);
				Assert.Equal(new[] { "WillAppear", "DidAppear", "WillDisappear", "DidDisappear" }, menu.Events);
				Assert.Equal(new[] { "WillAppear", "DidAppear" }, settings.Events);

				// Back pops to the screen before.
				settings.Back();
				UiScene.Settle(navigation);
				Assert.Same(menu, navigation.TopViewController);
				Assert.True(menu.gameObject.activeSelf);
				Assert.False(settings.gameObject.activeSelf);
				Assert.Equal("DidDisappear", settings.Events[settings.Events.Count - 1]);
				log.AssertNoExceptions();
			}
		}

		[Fact]
		public void RootStays_AStackedScreenIsNotPushedTwice_PopToRootHidesTheScreensBetween()
		{
			UiScene.FreshMenuScene();
			RecordingViewController menu = UiScene.View<RecordingViewController>("Menu");
			RecordingViewController worlds = UiScene.View<RecordingViewController>("Worlds");
			RecordingViewController levels = UiScene.View<RecordingViewController>("Levels");
			TSNavigationController navigation = UiScene.Navigation(menu);

			menu.Back();
			UiScene.Settle(navigation);
			Assert.Same(menu, navigation.TopViewController);
			Assert.True(menu.gameObject.activeSelf);

			navigation.PushViewController(worlds, false);
			UiScene.Settle(navigation);
			navigation.PushViewController(levels, false);
			UiScene.Settle(navigation);
			Assert.Null(navigation.PushViewController(worlds, false));
			Assert.Same(levels, navigation.TopViewController);

			worlds.Events.Clear();
			menu.Events.Clear();
			navigation.PopToRootViewController(true);
			UiScene.Settle(navigation);
			Assert.Same(menu, navigation.TopViewController);
			Assert.Equal(new[] { "WillAppear", "DidAppear" }, menu.Events);
			Assert.False(worlds.gameObject.activeSelf);
			Assert.False(worlds.IsShowing);
			Assert.Empty(worlds.Events);
			Assert.False(levels.gameObject.activeSelf);
			Assert.Equal("DidDisappear", levels.Events[levels.Events.Count - 1]);

			// After the pop to root, the screens between can be pushed again.
			navigation.PushViewController(worlds, false);
			UiScene.Settle(navigation);
			Assert.Same(worlds, navigation.TopViewController);
		}

		[Fact]
		public void QueuedChanges_RunInTheOrderAsked_OnTheStackAsItIsByThen()
		{
			UiScene.FreshMenuScene();
			RecordingViewController menu = UiScene.View<RecordingViewController>("Menu");
			RecordingViewController shop = UiScene.View<RecordingViewController>("Shop");
			RecordingViewController packs = UiScene.View<RecordingViewController>("Packs");
			RecordingViewController rides = UiScene.View<RecordingViewController>("Rides");
			TSNavigationController navigation = UiScene.Navigation(menu, true);

			navigation.PushViewController(shop, true);
			navigation.PushViewController(packs, true);
			navigation.PopViewController(true);
			navigation.PopAndPushViewController(rides, true);
			Assert.Empty(packs.Events);
			UiScene.Settle(navigation);

			// shop, then packs over it, packs popped, shop replaced by rides: menu, rides.
			Assert.Same(rides, navigation.TopViewController);
			Assert.Equal(new[] { "WillAppear", "DidAppear", "WillDisappear", "DidDisappear" }, packs.Events);
			Assert.False(shop.gameObject.activeSelf);
			rides.Back();
			UiScene.Settle(navigation);
			Assert.Same(menu, navigation.TopViewController);
		}

		[Fact]
		public void PushedNavigationController_ShowsOnTop_ItsLastScreenPopsIt_AndTheParentsQueueGoesOn()
		{
			UiScene.FreshMenuScene();
			RecordingViewController menu = UiScene.View<RecordingViewController>("Menu");
			RecordingViewController shop = UiScene.View<RecordingViewController>("Shop");
			RecordingViewController overlay = UiScene.View<RecordingViewController>("Overlay");
			TSNavigationController navigation = UiScene.Navigation(menu, true);
			TSNavigationController overlayNavigation = Tests.Support.Scene.Create<TSNavigationController>("OverlayNavigation");
			Tests.Support.Scene.Set(overlayNavigation, "rootViewController", overlay);
			menu.Events.Clear();

			// Not hiding the previous screen: the menu stays up below the overlay.
			navigation.PushNavigationController(overlayNavigation, true, false);
			UiScene.Settle(navigation);
			Assert.Same(overlay, navigation.TopViewController);
			Assert.Same(menu, navigation.LocalTopViewController);
			Assert.True(menu.gameObject.activeSelf);
			Assert.Empty(menu.Events);
			Assert.Equal(new[] { "WillAppear", "DidAppear" }, overlay.Events);

			// Back on the overlay's last screen removes the overlay; a push asked on the menu's
			// controller meanwhile waits for it, then runs.
			overlay.Back();
			Assert.True(navigation.IsInTransition);
			navigation.PushViewController(shop, true);
			UiScene.Settle(navigation);
			Assert.False(overlay.gameObject.activeSelf);
			Assert.Equal("DidDisappear", overlay.Events[overlay.Events.Count - 1]);
			Assert.Same(shop, navigation.TopViewController);
			Assert.Equal(new[] { "WillDisappear", "DidDisappear" }, menu.Events);

			// Hiding the previous screen: the shop goes and comes back with the overlay.
			shop.Events.Clear();
			overlay.Events.Clear();
			navigation.PushNavigationController(overlayNavigation, false, true);
			UiScene.Settle(navigation);
			Assert.False(shop.gameObject.activeSelf);
			overlayNavigation.PopNavigationController(false);
			UiScene.Settle(navigation);
			Assert.Same(shop, navigation.TopViewController);
			Assert.True(shop.gameObject.activeSelf);
			Assert.Equal(new[] { "WillDisappear", "DidDisappear", "WillAppear", "DidAppear" }, shop.Events);
			Assert.Equal(new[] { "WillAppear", "DidAppear", "WillDisappear", "DidDisappear" }, overlay.Events);
		}

		[Fact]
		public void TransitionEffects_AreWaitedFor_LoopingOnesAreNot_AndGoingAwayPlaysThemBackward()
		{
			UiScene.FreshMenuScene();
			RecordingViewController menu = UiScene.View<RecordingViewController>("Menu");
			RecordingViewController shop = UiScene.View<RecordingViewController>("Shop");
			CanvasGroup shopCanvas = shop.gameObject.AddComponent<CanvasGroup>();
			// A half-second fade in and a spinning badge that loops.
			TSEffectsGroup fade = shop.gameObject.AddComponent<TSEffectsGroup>();
			Tests.Support.Scene.Set(fade, "effects", new System.Collections.Generic.List<TSEffect>
			{
				new TSEffect { type = TSEffectType.Fade, from = Vector3.zero, to = Vector3.one, duration = 0.5f, ease = TSEffectEase.Linear }
			});
			GameObject badge = new GameObject("Badge");
			badge.transform.SetParent(shop.transform, false);
			TSEffectsGroup spin = badge.AddComponent<TSEffectsGroup>();
			Tests.Support.Scene.Set(spin, "loop", TSEffectLoop.Restart);
			Tests.Support.Scene.Set(spin, "effects", new System.Collections.Generic.List<TSEffect>
			{
				new TSEffect { type = TSEffectType.Rotate, from = Vector3.zero, to = new Vector3(0f, 0f, 360f), duration = 1f }
			});
			Tests.Support.Scene.Set(shop, "transitionInEffects", new System.Collections.Generic.List<TSEffectsGroup> { fade, spin });
			TSNavigationController navigation = UiScene.Navigation(menu);

			navigation.PushViewController(shop, true);
			EngineLoop.StandInRun(12);
			Assert.True(navigation.IsInTransition);
			Assert.InRange(shopCanvas.alpha, 0.3f, 0.7f);
			Assert.DoesNotContain("DidAppear", shop.Events);
			Assert.True(EngineLoop.RunUntil(() => !navigation.IsInTransition, 30));
			Assert.Equal(1f, shopCanvas.alpha);
			Assert.Contains("DidAppear", shop.Events);
			Assert.True(spin.IsPlaying);

			// Without out effects the in effects play backward: the fade goes out, then the screen.
			shop.Back();
			EngineLoop.StandInRun(12);
			Assert.True(shop.gameObject.activeSelf);
			Assert.InRange(shopCanvas.alpha, 0.3f, 0.7f);
			UiScene.Settle(navigation);
			Assert.Equal(0f, shopCanvas.alpha);
			Assert.False(shop.gameObject.activeSelf);
			Assert.Equal("DidDisappear", shop.Events[shop.Events.Count - 1]);

			// Not animated: at once, at its end.
			navigation.PushViewController(shop, false);
			UiScene.Settle(navigation);
			Assert.Equal(1f, shopCanvas.alpha);
		}
	}
}
