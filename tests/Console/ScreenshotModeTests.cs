using System.IO;
using System.Linq;
using TSGUI;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using static Tests.Support.VectorAssert;

namespace Tests.Console
{
	/// <summary>
	/// Screenshot mode in a race: the camera comes off its attachment, the game's HUD is hidden,
	/// the player moves the camera and takes pictures, and leaving puts everything back.
	/// </summary>
	[Collection("Game")]
	public class ScreenshotModeTests
	{
		private readonly GameFixture game;

		public ScreenshotModeTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The race scene's camera on its attachment, the HUD, and the in-game navigation with the
		/// screenshot screen and its settings panel.
		/// </summary>
		private sealed class RaceScene
		{
			public Transform Attachment;
			public MainCamera Camera;
			public GameHUDViewController Hud;
			public TSNavigationController Navigation;
			public TSViewController Pause;
			public ScreenshotViewController View;
			public ScreenshotModeSettingsPanel Panel;
			public Slider Slider;
			public Button HudButton;
			public Button KeepButton;
			public Sprite On = Resources.Load<Sprite>("GUI/Screenshot/ButtonEnabled");
			public Sprite Off = Resources.Load<Sprite>("GUI/Screenshot/ButtonDisabled");

			public static RaceScene Load()
			{
				SceneManager.LoadScene(Constants.C_SCENE_GAMEENDLESS);
				EngineLoop.Step();
				RaceScene race = new RaceScene();
				race.Attachment = new GameObject("CameraAttachment").transform;
				race.Attachment.position = new Vector3(0f, 2f, -10f);
				GameObject camera = Scene.Child<Transform>(race.Attachment, "MainCamera").gameObject;
				camera.AddComponent<Camera>();
				race.Camera = camera.AddComponent<MainCamera>();
				race.Hud = Scene.Create<GameHUDViewController>("GameHUD");
				race.Hud.gameObject.AddComponent<CanvasGroup>();
				race.Hud.gameObject.SetActive(true);

				race.Pause = Scene.Create<TSViewController>("PauseViewController");
				race.Navigation = Scene.Create<TSNavigationController>("IngameNavigation");
				Scene.Set(race.Navigation, "rootViewController", race.Pause);
				race.View = Scene.Create<ScreenshotViewController>("ScreenshotViewController");
				race.View.gameObject.AddComponent<CanvasGroup>();
				ScreenshotModeInput input = Scene.Child<ScreenshotModeInput>(race.View.transform, "Input");
				input.RotateModifierButton = Scene.Child<ModifierButton>(race.View.transform, "Rotate");
				input.RollModifierButton = Scene.Child<ModifierButton>(race.View.transform, "Roll");
				race.View.Input = input;
				race.View.LogMessageText = Scene.Child<Text>(race.View.transform, "Log");
				race.View.GameHUD = race.Hud;

				GameObject panelObject = Scene.Child<Transform>(race.View.transform, "ExtraSettings").gameObject;
				panelObject.SetActive(false);
				race.Panel = panelObject.AddComponent<ScreenshotModeSettingsPanel>();
				race.Panel.SensitivityText = Scene.Child<Text>(panelObject.transform, "Sensitivity");
				race.Slider = race.Panel.SensitivitySlider = Scene.Child<Slider>(panelObject.transform, "SensitivitySlider");
				race.HudButton = race.Panel.ToggleGameHUDButton = ImageButton(panelObject.transform, "ToggleHUD");
				race.KeepButton = race.Panel.ToggleKeepTransformButton = ImageButton(panelObject.transform, "ToggleKeepTransform");
				race.Panel.SnowParticleButton = ImageButton(panelObject.transform, "Snow");
				race.Panel.ButtonSpriteEnabled = race.On;
				race.Panel.ButtonSpriteDisabled = race.Off;
				race.View.ExtraSettingsPanel = race.Panel;

				race.Pause.gameObject.SetActive(true);
				race.Navigation.gameObject.SetActive(true);
				EngineLoop.StandInRun(2);
				return race;
			}

			private static Button ImageButton(Transform parent, string name)
			{
				GameObject buttonObject = Scene.Child<Transform>(parent, name).gameObject;
				Button button = buttonObject.AddComponent<Button>();
				button.targetGraphic = buttonObject.AddComponent<Image>();
				return button;
			}

			public void Show(TSViewController screen)
			{
				Assert.True(EngineLoop.RunUntil(() => Navigation.TopViewController == screen && !Navigation.IsInTransition, 100));
			}

			public Sprite SpriteOf(Button button)
			{
				return ((Image)button.targetGraphic).sprite;
			}
		}

		[Fact]
		public void ScreenshotMode_FreesTheCameraAndHidesTheHUD_WritesAPicture_AndLeavingPutsThemBack()
		{
			RaceScene race = RaceScene.Load();
			race.Navigation.PushViewController(race.View, true);
			race.Show(race.View);
			Assert.Null(race.Camera.transform.parent);
			Near(new Vector3(0f, 2f, -10f), race.Camera.transform.position, 1e-4f);
			Assert.False(race.Hud.gameObject.activeSelf);
			Assert.Equal(0f, race.Hud.GetComponent<CanvasGroup>().alpha);

			string[] before = Directory.GetFiles(game.DataDir, "Screenshot_*.png");
			CanvasGroup controls = race.View.GetComponent<CanvasGroup>();
			race.View.OnPictureButtonClick();
			Assert.Equal(0f, controls.alpha);
			EngineLoop.Step();
			Assert.Equal(1f, controls.alpha);
			string picture = Assert.Single(Directory.GetFiles(game.DataDir, "Screenshot_*.png").Except(before));
			Assert.Equal("Screenshot saved to " + picture, race.View.LogMessageText.text);

			race.View.OnBackButtonClick();
			race.Show(race.Pause);
			Assert.True(race.Hud.gameObject.activeSelf);
			CanvasGroup hud = race.Hud.GetComponent<CanvasGroup>();
			Assert.Equal(1f, hud.alpha);
			Assert.True(hud.interactable);
			Assert.Same(race.Attachment, race.Camera.transform.parent);
			Near(Vector3.zero, race.Camera.transform.localPosition, 1e-4f);
		}

		[Fact]
		public void Settings_SetTheSensitivity_ShowTheHUD_AndKeepTheMovedCameraWhereItIsOnLeaving()
		{
			RaceScene race = RaceScene.Load();
			race.Navigation.PushViewController(race.View, true);
			race.Show(race.View);
			race.View.ToggleExtraSettings();
			Assert.True(race.Panel.Active);
			Assert.Equal(0.5f, race.Slider.value, 4);
			Assert.Same(race.Off, race.SpriteOf(race.HudButton));
			Assert.Same(race.Off, race.SpriteOf(race.KeepButton));

			race.Panel.SetSensitivityScale(0.75f);
			Assert.Equal(2f, race.View.Input.SensitivityScale, 4);
			Assert.Equal("2.00", race.Panel.SensitivityText.text);
			race.Panel.ToggleGameHUDVisible();
			Assert.True(race.Hud.gameObject.activeSelf);
			Assert.Equal(1f, race.Hud.GetComponent<CanvasGroup>().alpha);
			Assert.Same(race.On, race.SpriteOf(race.HudButton));
			race.Panel.ToggleKeepTransform();
			Assert.Same(race.On, race.SpriteOf(race.KeepButton));

			// A 27-pixel drag to the right moves the camera half a unit per unit of sensitivity to
			// the left.
			ScreenshotModeInput input = race.View.Input;
			input.OnBeginDrag(PointerEventData.StandInCreate(new Vector2(500f, 500f)));
			input.OnDrag(PointerEventData.StandInCreate(new Vector2(527f, 500f)));
			Near(new Vector3(-1f, 2f, -10f), race.Camera.transform.position, 1e-4f);

			race.View.ToggleExtraSettings();
			Assert.False(race.Panel.Active);
			race.View.OnBackButtonClick();
			race.Show(race.Pause);
			Assert.Same(race.Attachment, race.Camera.transform.parent);
			Near(new Vector3(-1f, 2f, -10f), race.Camera.transform.position, 1e-4f);
		}
	}
}
