using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// Popups shown one at a time through PopupUtil and the scene's PopupController.
	/// </summary>
	[Collection("Game")]
	public class PopupTests
	{
		[Fact]
		public void TwoPopupsAskedInARow_ShowOneAtATime_ClosingOneShowsTheNext()
		{
			UiScene.FreshMenuScene();
			PopupViewController noInternet = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_NO_INTERNET);
			PopupViewController generic = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_GENERIC);
			UiScene.Popups(noInternet, generic);
			List<string> calls = new List<string>();
			Assert.False(PopupUtil.IsShowingAnyPopup);

			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET, () => calls.Add("closed no internet"));
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC, () => calls.Add("yes generic"), () => calls.Add("no generic"));
			Assert.True(PopupUtil.IsShowingAnyPopup);
			UiScene.UntilShown(noInternet);
			Assert.True(noInternet.gameObject.activeSelf);
			Assert.False(generic.gameObject.activeSelf);

			noInternet.OnClose();
			UiScene.UntilShown(generic);
			Assert.False(noInternet.gameObject.activeSelf);
			Assert.Equal(new[] { "closed no internet" }, calls);
			Assert.Equal(PopupUtil.POPUP_ERROR_GENERIC, Tests.Support.Scene.ShownPopup());
			Assert.True(PopupUtil.IsShowingAnyPopup);

			generic.OnYes();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			Assert.False(generic.gameObject.activeSelf);
			Assert.Equal(new[] { "closed no internet", "yes generic" }, calls);
		}

		[Fact]
		public void ButtonsAndBack_CloseWithTheirAction_AndCallItsCallback()
		{
			UiScene.FreshMenuScene();
			// A yes/no popup: its texts come from its data; Back picks No.
			PopupViewController question = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_REPLACE_QUEST);
			Text title = new GameObject("Title").AddComponent<Text>();
			title.text = "prefab title";
			Tests.Support.Scene.Set(question, "titleText", title);
			Tests.Support.Scene.Set(question, "yesText", new GameObject("Yes").AddComponent<Text>());
			Tests.Support.Scene.Set(question, "noText", new GameObject("No").AddComponent<Text>());
			Tests.Support.Scene.Set(question, "popupData", new PopupData { title = "Replace quest?" });
			// A popup without buttons: Back closes it.
			PopupViewController plain = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_GENERIC);
			UiScene.Popups(question, plain);
			List<string> calls = new List<string>();

			PopupUtil.Show(PopupUtil.POPUP_REPLACE_QUEST, () => calls.Add("yes"), () => calls.Add("no"), () => calls.Add("cancel"), () => calls.Add("extra"));
			// Back during the transition in does nothing.
			question.Back();
			UiScene.UntilShown(question);
			Assert.Equal("Replace quest?", title.text);
			Assert.Empty(calls);
			question.Back();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			Assert.Equal(new[] { "no" }, calls);

			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC, () => calls.Add("yes"), () => calls.Add("no"), () => calls.Add("cancel"), () => calls.Add("extra"));
			UiScene.UntilShown(plain);
			plain.Back();
			PopupUtil.Show(PopupUtil.POPUP_REPLACE_QUEST, () => calls.Add("yes"), () => calls.Add("no"), () => calls.Add("cancel"), () => calls.Add("extra"));
			UiScene.UntilShown(question);
			question.OnExtraAction();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			Assert.Equal(new[] { "no", "cancel", "extra" }, calls);
		}

		[Fact]
		public void Close_DropsThatPopupsRequests_CloseAll_DropsEveryOneWithoutCallbacks()
		{
			UiScene.FreshMenuScene();
			PopupViewController loading = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_LOADING_MATCH_LIST);
			PopupViewController generic = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_GENERIC);
			PopupViewController noInternet = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_NO_INTERNET);
			UiScene.Popups(loading, generic, noInternet);
			List<string> calls = new List<string>();

			PopupUtil.Show(PopupUtil.POPUP_LOADING_MATCH_LIST, () => calls.Add("loading closed"));
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC, () => calls.Add("generic closed"));
			PopupUtil.Show(PopupUtil.POPUP_LOADING_MATCH_LIST, () => calls.Add("second loading closed"));
			PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET, () => calls.Add("no internet closed"));
			UiScene.UntilShown(loading);

			// Closing the loading popup closes the one up (as Close) and drops the one waiting.
			PopupUtil.Close(PopupUtil.POPUP_LOADING_MATCH_LIST);
			UiScene.UntilShown(generic);
			Assert.Equal(new[] { "loading closed" }, calls);

			PopupUtil.CloseAll(true);
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			EngineLoop.StandInRun(20);
			Assert.Equal(new[] { "loading closed" }, calls);
			Assert.False(generic.gameObject.activeSelf);
			Assert.False(noInternet.gameObject.activeSelf);
			Assert.False(noInternet.IsShowing);
		}

		[Fact]
		public void PopupAskedFromACallback_WaitsBehindThoseWaiting_AndOneThatMayNotShowCountsAsClosedAtOnce()
		{
			UiScene.FreshMenuScene();
			PopupViewController first = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_SAVED_LEVEL);
			PopupViewController waiting = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_GENERIC);
			PopupViewController fromCallback = UiScene.Popup<PopupViewController>(PopupUtil.POPUP_ERROR_NO_INTERNET);
			// The VIP popup shows only on one platform, not on this one.
			SubscriptionPopupViewController vip = UiScene.Popup<SubscriptionPopupViewController>(PopupUtil.POPUP_VIP_SUBSCRIPTION);
			UiScene.Popups(first, waiting, fromCallback, vip);
			List<string> calls = new List<string>();

			PopupUtil.Show(PopupUtil.POPUP_SAVED_LEVEL, () => PopupUtil.Show(PopupUtil.POPUP_ERROR_NO_INTERNET, () => calls.Add("no internet closed")));
			PopupUtil.Show(PopupUtil.POPUP_ERROR_GENERIC, () => calls.Add("generic closed"));
			UiScene.UntilShown(first);
			first.OnClose();
			UiScene.UntilShown(waiting);
			Assert.False(fromCallback.gameObject.activeSelf);
			waiting.OnClose();
			UiScene.UntilShown(fromCallback);
			fromCallback.OnClose();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			Assert.Equal(new[] { "generic closed", "no internet closed" }, calls);

			PopupUtil.Show(PopupUtil.POPUP_VIP_SUBSCRIPTION, () => calls.Add("vip closed"));
			Assert.False(PopupUtil.IsShowingAnyPopup);
			Assert.False(vip.gameObject.activeSelf);
			Assert.Equal("vip closed", calls[calls.Count - 1]);
		}

		[Fact]
		public void APopupNotInTheScene_IsMadeOnTheSpot_AndWithoutAControllerNoneShows()
		{
			UiScene.FreshMenuScene();
			Assert.False(PopupUtil.IsShowingAnyPopup);
			PopupUtil.Close(PopupUtil.POPUP_ERROR_GENERIC);
			PopupUtil.CloseAll(false);

			PopupController controller = UiScene.Popups();
			List<string> calls = new List<string>();
			PopupUtil.Show(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY, () => calls.Add("closed"));
			Assert.True(PopupUtil.IsShowingAnyPopup);
			Transform made = controller.transform.Cast<Transform>().FirstOrDefault(t => t.name == PopupUtil.POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY);
			Assert.NotNull(made);
			PopupViewController popup = made.GetComponent<PopupViewController>();
			UiScene.UntilShown(popup);
			popup.Back();
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
			Assert.Equal(new[] { "closed" }, calls);

			// Asked again, the same popup shows.
			PopupUtil.Show(PopupUtil.POPUP_ERROR_LEVEL_CREATOR_INVALID_KEY);
			UiScene.UntilShown(popup);
			Assert.Single(controller.transform.Cast<Transform>());
			PopupUtil.CloseAll(false);
			Assert.True(EngineLoop.RunUntil(() => !PopupUtil.IsShowingAnyPopup, 200));
		}
	}
}
