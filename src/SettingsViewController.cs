using TSGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings screen: sound effects and music switch on and off (kept in the player's data as
/// full or zero volume, applied at once to the mixers and to what plays), the race's steering
/// switches between the lean buttons and tilting the device (kept in the player's data, applied
/// by the race screen), and the language steps through the table's languages. Its own back
/// button shows only when asked for (the tutorial does); it is hidden again when the screen has
/// gone.
/// </summary>
public class SettingsViewController : TSViewController
{
	[Header("Sound")]
	[SerializeField] private GameObject soundOnObject;
	[SerializeField] private GameObject soundOffObject;
	[SerializeField] private GameObject musicOnObject;
	[SerializeField] private GameObject musicOffObject;

	[Header("Controls")]
	[SerializeField] private GameObject buttonsControlObject;
	[SerializeField] private GameObject tiltControlObject;

	[Header("Language")]
	[SerializeField] private Text languageText;

	[Header("Navigation")]
	[SerializeField] private GameObject backButton;

	private PlayerData PlayerData
	{
		get { return GameController.PlayerData; }
	}

	public bool IsSoundOn
	{
		get { return PlayerData == null || PlayerData.sfxVolume > 0f; }
	}

	public bool IsMusicOn
	{
		get { return PlayerData == null || PlayerData.musicVolume > 0f; }
	}

	public bool IsBackButtonEnabled { get; private set; }

	public void EnableBackButton(bool enable)
	{
		IsBackButtonEnabled = enable;
		if (backButton != null)
		{
			backButton.SetActive(enable);
		}
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		UpdateValues();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		UREvents.SetCurrentScreen("Settings");
	}

	public override void ViewDidDisappear(bool animated)
	{
		EnableBackButton(false);
		base.ViewDidDisappear(animated);
	}

	#region - PUBLIC CALLED BY BUTTONS -

	public void OnSoundButtonClick()
	{
		SetSoundOn(!IsSoundOn);
	}

	public void OnMusicButtonClick()
	{
		SetMusicOn(!IsMusicOn);
	}

	/// <summary>
	/// Switches the race's steering between the buttons and tilting the device.
	/// </summary>
	public void OnControlTypeButtonClick()
	{
		if (PlayerData == null)
		{
			return;
		}
		PlayerData.activeControlType = PlayerData.activeControlType == PlayerControlType.Tilt ? PlayerControlType.Buttons : PlayerControlType.Tilt;
		Singleton<GameController>.Instance.SavePlayerData();
		UpdateValues();
	}

	/// <summary>
	/// Moves to the next language of the table, after the last back to the first.
	/// </summary>
	public void OnLanguageButtonClick()
	{
		TSLocalization localization = Singleton<TSLocalization>.Instance;
		if (localization == null || localization.AvailableLanguages.Count == 0)
		{
			return;
		}
		int index = localization.AvailableLanguages.IndexOf(localization.localizationSetting.value);
		LanguageSetting next = localization.AvailableLanguages[(index + 1) % localization.AvailableLanguages.Count];
		localization.SetLanguage(next.languageString);
		UpdateValues();
	}

	public void OnBackButtonClick()
	{
		Back();
	}

	#endregion

	public void SetSoundOn(bool on)
	{
		if (PlayerData == null)
		{
			return;
		}
		PlayerData.sfxVolume = on ? 1f : 0f;
		ApplyAndKeepSettings();
	}

	public void SetMusicOn(bool on)
	{
		if (PlayerData == null)
		{
			return;
		}
		PlayerData.musicVolume = on ? 1f : 0f;
		ApplyAndKeepSettings();
	}

	private void ApplyAndKeepSettings()
	{
		if (SingleSceneSingleton<PlayerAudioSettingApplier>.Exists)
		{
			PlayerAudioSettingApplier.UpdateAudioVolume();
		}
		AudioController.ApplyVolumeSettings();
		Singleton<GameController>.Instance.SavePlayerData();
		UpdateValues();
	}

	private void UpdateValues()
	{
		SetObjectActive(soundOnObject, IsSoundOn);
		SetObjectActive(soundOffObject, !IsSoundOn);
		SetObjectActive(musicOnObject, IsMusicOn);
		SetObjectActive(musicOffObject, !IsMusicOn);
		bool isTilt = PlayerData != null && PlayerData.activeControlType == PlayerControlType.Tilt;
		SetObjectActive(buttonsControlObject, !isTilt);
		SetObjectActive(tiltControlObject, isTilt);
		if (languageText != null && Singleton<TSLocalization>.Instance != null && Singleton<TSLocalization>.Instance.localizationSetting != null)
		{
			languageText.text = Singleton<TSLocalization>.Instance.localizationSetting.value.languageName;
		}
	}

	private static void SetObjectActive(GameObject target, bool active)
	{
		if (target != null && target.activeSelf != active)
		{
			target.SetActive(active);
		}
	}
}
