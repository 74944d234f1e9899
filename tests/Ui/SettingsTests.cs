using System.Linq;
using TSGUI;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Tests.Ui
{
	/// <summary>
	/// The settings screen's sound and music switches: applied to the mixers and to what plays,
	/// and kept in the player's saved data; its control switch, which the race steers by.
	/// </summary>
	[Collection("Game")]
	public class SettingsTests
	{
		private sealed class SettingsScene
		{
			public AudioMixer Music = UiScene.Mixer();
			public AudioMixer Sfx = UiScene.Mixer();
			public PlayerAudioSettingApplier Applier;
			public SettingsViewController Settings;
			public GameObject SoundOn;
			public GameObject SoundOff;
			public GameObject MusicOn;
			public GameObject MusicOff;
			public GameObject ButtonsControl;
			public GameObject TiltControl;
			public TSNavigationController Navigation;

			public SettingsScene()
			{
				UiScene.FreshMenuScene();
				SoundOn = new GameObject("SoundOn");
				SoundOff = new GameObject("SoundOff");
				MusicOn = new GameObject("MusicOn");
				MusicOff = new GameObject("MusicOff");
				ButtonsControl = new GameObject("ButtonsControl");
				TiltControl = new GameObject("TiltControl");
				Applier = Tests.Support.Scene.Create<PlayerAudioSettingApplier>("PlayerAudioSettingApplier");
				Tests.Support.Scene.Set(Applier, "musicAudioMixer", Music);
				Tests.Support.Scene.Set(Applier, "sfxAudioMixer", Sfx);
				Applier.gameObject.SetActive(true);
				Settings = UiScene.View<SettingsViewController>("Settings");
				Tests.Support.Scene.Set(Settings, "soundOnObject", SoundOn);
				Tests.Support.Scene.Set(Settings, "soundOffObject", SoundOff);
				Tests.Support.Scene.Set(Settings, "musicOnObject", MusicOn);
				Tests.Support.Scene.Set(Settings, "musicOffObject", MusicOff);
				Tests.Support.Scene.Set(Settings, "buttonsControlObject", ButtonsControl);
				Tests.Support.Scene.Set(Settings, "tiltControlObject", TiltControl);
				Navigation = UiScene.Navigation(UiScene.View<RecordingViewController>("Menu"));
			}

			public float Db(AudioMixer mixer, string parameter)
			{
				float value;
				Assert.True(mixer.StandInGetFloat(parameter, out value));
				return value;
			}
		}

		[Fact]
		public void SoundAndMusicSwitches_AreAppliedToMixersAndWhatPlays_AndSaved()
		{
			Tests.Support.PlayerSetup.FinishTutorial();
			GameController.PlayerData.sfxVolume = 1f;
			GameController.PlayerData.musicVolume = 1f;
			SettingsScene scene = new SettingsScene();
			AudioSource music = AudioController.PlayMusic("music_MainTheme");
			scene.Navigation.PushViewController(scene.Settings, true);
			UiScene.Settle(scene.Navigation);
			Assert.Equal(0f, scene.Db(scene.Music, "Music-Volume"));
			Assert.Equal(0f, scene.Db(scene.Sfx, "SFX-Volume"));
			Assert.True(scene.SoundOn.activeSelf && scene.MusicOn.activeSelf);
			Assert.False(scene.SoundOff.activeSelf || scene.MusicOff.activeSelf);

			scene.Settings.OnMusicButtonClick();
			Assert.Equal(-80f, scene.Db(scene.Music, "Music-Volume"));
			Assert.Equal(0f, scene.Db(scene.Sfx, "SFX-Volume"));
			Assert.True(music.mute);
			Assert.True(music.isPlaying);
			Assert.True(scene.MusicOff.activeSelf);
			Assert.False(scene.MusicOn.activeSelf);
			Assert.Equal(0f, Tests.Support.PlayerSetup.SavedPlayerData().musicVolume);
			Assert.False(AudioController.Play("sfx_gui_button").mute);

			scene.Settings.OnSoundButtonClick();
			Assert.Equal(-80f, scene.Db(scene.Sfx, "SFX-Volume"));
			Assert.True(AudioController.Play("sfx_gui_button").mute);
			Assert.True(scene.SoundOff.activeSelf);
			PlayerData saved = Tests.Support.PlayerSetup.SavedPlayerData();
			Assert.Equal(0f, saved.sfxVolume);
			Assert.Equal(0f, saved.musicVolume);

			// Both back on.
			scene.Settings.OnMusicButtonClick();
			scene.Settings.OnSoundButtonClick();
			Assert.Equal(0f, scene.Db(scene.Music, "Music-Volume"));
			Assert.Equal(0f, scene.Db(scene.Sfx, "SFX-Volume"));
			Assert.False(music.mute);
			Assert.Equal(1f, music.volume);
			Assert.True(scene.SoundOn.activeSelf && scene.MusicOn.activeSelf);
			saved = Tests.Support.PlayerSetup.SavedPlayerData();
			Assert.Equal(1f, saved.sfxVolume);
			Assert.Equal(1f, saved.musicVolume);
		}

		[Fact]
		public void ControlSwitch_ChoosesTiltOrTheButtons_IsSaved_AndTheRaceSteersByIt()
		{
			Tests.Support.PlayerSetup.FinishTutorial();
			GameController.PlayerData.activeControlType = PlayerControlType.Buttons;
			SettingsScene scene = new SettingsScene();
			scene.Navigation.PushViewController(scene.Settings, true);
			UiScene.Settle(scene.Navigation);
			Assert.True(scene.ButtonsControl.activeSelf);
			Assert.False(scene.TiltControl.activeSelf);
			try
			{
				// The device leans a little to the right.
				Input.StandInSetAcceleration(new Vector3(0.3f, 0f, 0f));
				scene.Settings.OnControlTypeButtonClick();
				Assert.Equal(PlayerControlType.Tilt, Tests.Support.PlayerSetup.SavedPlayerData().activeControlType);
				Assert.True(scene.TiltControl.activeSelf);
				Assert.False(scene.ButtonsControl.activeSelf);
				using (Tests.Game.RaceScene race = Tests.Game.RaceScene.StartCampaignLevel(1))
				{
					race.ContinueFromPowerups();
					EngineLoop.StandInRun(2);
					Assert.Equal(0.6f, Singleton<InputController>.Instance.Rotation, 3);
				}

				// Back to the buttons: the tilt is not read.
				scene = new SettingsScene();
				scene.Settings.OnControlTypeButtonClick();
				Assert.Equal(PlayerControlType.Buttons, Tests.Support.PlayerSetup.SavedPlayerData().activeControlType);
				using (Tests.Game.RaceScene race = Tests.Game.RaceScene.StartCampaignLevel(1))
				{
					race.ContinueFromPowerups();
					EngineLoop.StandInRun(2);
					Assert.Equal(0f, Singleton<InputController>.Instance.Rotation);
				}
			}
			finally
			{
				Input.StandInResetAll();
				GameController.PlayerData.activeControlType = PlayerControlType.Buttons;
			}
		}

		[Fact]
		public void SavedVolumes_AreAppliedAtStartInDecibels_SwitchedOffKindsStartSilent_AndGuiSoundsRouteThroughTheApplier()
		{
			AudioController.PlayMusic("music_MainTheme");
			AudioController controller = AudioController.Instance;
			System.Collections.Generic.List<AudioController.AudioItem> items = Tests.Support.Scene.Get<System.Collections.Generic.List<AudioController.AudioItem>>(controller, "audioItems");
			AudioController.AudioItem click = Item("ui_test_click", 0.5f);
			AudioController.AudioItem hover = Item("sfx_gui_buttonover", 1f);
			items.Add(click);
			items.Add(hover);
			try
			{
				GameController.PlayerData.musicVolume = 0.5f;
				GameController.PlayerData.sfxVolume = 0f;
				SettingsScene scene = new SettingsScene();
				Assert.Equal(-6.0206f, scene.Db(scene.Music, "Music-Volume"), 3);
				Assert.Equal(-80f, scene.Db(scene.Sfx, "SFX-Volume"));

				// A GUI sound plays through the audio controller at item volume times the setting.
				GameObject button = new GameObject("Button");
				TSPlayableAudioObject sound = button.AddComponent<TSPlayableAudioObject>();
				Tests.Support.Scene.Set(sound, "audioClipName", "ui_test_click");
				sound.Play();
				AudioSource clickSource = Assert.Single(Playing(controller, "ui_test_click"));
				GameController.PlayerData.sfxVolume = 1f;
				AudioController.ApplyVolumeSettings();
				Assert.True(clickSource.isPlaying);
				Assert.False(clickSource.mute);
				Assert.Equal(0.5f, clickSource.volume);
				// The hover sound plays in the editor only.
				Tests.Support.Scene.Set(sound, "audioClipName", "sfx_gui_buttonover");
				sound.Play();
				Assert.Empty(Playing(controller, "sfx_gui_buttonover"));

				// Music started while music is off is silent until it is switched on.
				GameController.PlayerData.musicVolume = 0f;
				AudioSource music = AudioController.PlayMusic("music_Worldmap");
				Assert.True(music.mute);
				Assert.Empty(Playing(controller, "music_MainTheme"));
				scene.Settings.SetMusicOn(true);
				Assert.False(music.mute);
				Assert.Equal(0f, scene.Db(scene.Music, "Music-Volume"));

				// Once the scene with the applier is gone, GUI sounds have no receiver.
				UiScene.FreshMenuScene();
				Assert.Null(TSPlayableAudioObject.onPlayAudio);
			}
			finally
			{
				items.Remove(click);
				items.Remove(hover);
				GameController.PlayerData.musicVolume = 1f;
				GameController.PlayerData.sfxVolume = 1f;
				AudioController.PlayMusic("music_MainTheme");
			}
		}

		/// <summary>
		/// The controller's sources that play a clip of that name.
		/// </summary>
		private static AudioSource[] Playing(AudioController controller, string clip)
		{
			return controller.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying && s.clip != null && s.clip.name == clip).ToArray();
		}

		private static AudioController.AudioItem Item(string name, float volume)
		{
			AudioController.AudioItem item = new AudioController.AudioItem { Name = name, SubItemPickMode = AudioPickSubItemMode.Sequence };
			item.subItems.Add(new AudioController.AudioSubItem { Clip = AudioClip.StandInCreate(name, 44100 * 10, 1, 44100, false), Volume = volume });
			return item;
		}
	}
}
