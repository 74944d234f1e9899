/*
 * Pushes the player's saved music and SFX volumes into two audio mixers, converting the linear
 * 0-to-1 settings to decibels, and routes GUI sound requests to the audio controller. The GUI hook
 * is installed in Awake and removed in OnDestroy, and Start waits frame by frame until player data
 * exists before applying volumes.
 */
using UnityEngine;
using UnityEngine.Audio;
using TSGUI;

public class PlayerAudioSettingApplier : SingleSceneSingleton<PlayerAudioSettingApplier>
{
	[SerializeField] private AudioMixer musicAudioMixer;
	[SerializeField] private AudioMixer sfxAudioMixer;

	const string audio_exposed_music = "Music-Volume";
	const string audio_exposed_sfx = "SFX-Volume";

	public PlayerData PlayerData => GameController.PlayerData;

	protected override void Awake()
	{
		TSPlayableAudioObject.onPlayAudio = OnTSGUIPlayAudio;
		SetInstance(this);
	}

	protected override void OnDestroy()
	{
		TSPlayableAudioObject.onPlayAudio = null;
		base.OnDestroy();
	}

	private void OnTSGUIPlayAudio(string audioClipName)
	{
		// Outside the editor, the button-hover sound is dropped.
		if (Constants.IS_EDITOR == false && audioClipName == "sfx_gui_buttonover")
		{
			return;
		}

		AudioController.Play(audioClipName);
	}

	private System.Collections.IEnumerator Start()
	{
		while (PlayerData == null)
		{
			yield return null;
		}

		UpdateAudioVolume();
	}

	public static void UpdateAudioVolume()
	{
		SingleSceneSingleton<PlayerAudioSettingApplier>.Instance.UpdateAudioVolumeInternal();
	}

	private void UpdateAudioVolumeInternal()
	{
		musicAudioMixer.SetFloat(audio_exposed_music, LinearToDb(PlayerData.musicVolume));
		sfxAudioMixer.SetFloat(audio_exposed_sfx, LinearToDb(PlayerData.sfxVolume));
	}

	private static float LinearToDb(float linearVal)
	{
		// Log10 of 0 is negative infinity, so silence maps to -80 dB instead; 1 gives 0 dB and 0.5
		// gives about -6.02 dB.
		if (linearVal == 0.0f)
		{
			return -80.0f;
		}

		return UnityEngine.Mathf.Log10(linearVal) * 20f;
	}

	private static float DbToLinear(float dBVal)
	{
		// The inverse of LinearToDb: -6.02 dB gives about 0.5.
		return UnityEngine.Mathf.Pow(10f, dBVal / 20f);
	}
}
