using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects and music by audio ID through AudioSources on its own object.
/// An ID names an audio item of the list (its sub items are clips or other items, picked by the
/// item's pick mode); an ID that is not in the list plays the clip "Audio/ID" from Resources.
/// One music plays at a time, looping. The player's settings are applied: effects play at the
/// player's effect volume and music at the music volume, so a switched-off kind is silent.
/// </summary>
public class AudioController : MonoBehaviour
{
	[Serializable]
	public class AudioSubItem
	{
		public AudioSubItemType SubItemType;

		public AudioClip Clip;

		/// <summary>
		/// For SubItemType Item: the audio ID of the item to play.
		/// </summary>
		public string ItemModeAudioID;

		public float Volume = 1f;
	}

	[Serializable]
	public class AudioItem
	{
		public string Name;

		public AudioPickSubItemMode SubItemPickMode = AudioPickSubItemMode.RandomNotSameTwice;

		public List<AudioSubItem> subItems = new List<AudioSubItem>();

		public float Volume = 1f;

		public bool Loop;

		[NonSerialized]
		internal int lastChosen = -1;

		[NonSerialized]
		internal int playCount;
	}

	/// <summary>
	/// A source playing for an audio ID.
	/// </summary>
	private class PlayingAudio
	{
		public string audioID;
		public AudioSource source;
		public float baseVolume;
	}

	private const string AudioResourcesFolder = "Audio/";
	private const int MaxItemDepth = 4;

	[SerializeField] private List<AudioItem> audioItems = new List<AudioItem>();

	private static AudioController instance;

	private readonly List<PlayingAudio> sounds = new List<PlayingAudio>();
	private PlayingAudio music;

	/// <summary>
	/// The controller, or null when none exists (also after it was destroyed). The static
	/// functions make one when needed.
	/// </summary>
	public static AudioController Instance
	{
		get { return instance; }
	}

	private static float SoundVolume
	{
		get { return GameController.PlayerData != null ? Mathf.Clamp01(GameController.PlayerData.sfxVolume) : 1f; }
	}

	private static float MusicVolume
	{
		get { return GameController.PlayerData != null ? Mathf.Clamp01(GameController.PlayerData.musicVolume) : 1f; }
	}

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		if (transform.parent == null)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#region Public functions

	/// <summary>
	/// Plays a sound effect. Returns the source it plays on, or null when nothing plays.
	/// </summary>
	public static AudioSource Play(string audioID)
	{
		if (string.IsNullOrEmpty(audioID))
		{
			return null;
		}
		return GetOrCreate().PlayItem(audioID, false, 0);
	}

	/// <summary>
	/// Plays audioID as the music, looping; the music that played before stops. Asking for the
	/// music that already plays keeps it playing.
	/// </summary>
	public static AudioSource PlayMusic(string audioID)
	{
		if (string.IsNullOrEmpty(audioID))
		{
			return null;
		}
		AudioController controller = GetOrCreate();
		if (controller.music != null && controller.music.audioID == audioID && controller.music.source != null && controller.music.source.isPlaying)
		{
			return controller.music.source;
		}
		StopMusic();
		return controller.PlayItem(audioID, true, 0);
	}

	/// <summary>
	/// Stops every sound effect playing for audioID.
	/// </summary>
	public static void Stop(string audioID)
	{
		if (instance == null)
		{
			return;
		}
		for (int i = 0; i < instance.sounds.Count; i++)
		{
			if (instance.sounds[i].audioID == audioID && instance.sounds[i].source != null)
			{
				instance.sounds[i].source.Stop();
			}
		}
		if (instance.music != null && instance.music.audioID == audioID)
		{
			StopMusic();
		}
	}

	public static void StopMusic()
	{
		if (instance == null || instance.music == null || instance.music.source == null)
		{
			return;
		}
		instance.music.source.Stop();
		instance.music.audioID = null;
	}

	/// <summary>
	/// Applies the player's effect and music volumes to what is playing now.
	/// </summary>
	public static void ApplyVolumeSettings()
	{
		if (instance == null)
		{
			return;
		}
		for (int i = 0; i < instance.sounds.Count; i++)
		{
			instance.ApplyVolume(instance.sounds[i], SoundVolume);
		}
		if (instance.music != null)
		{
			instance.ApplyVolume(instance.music, MusicVolume);
		}
	}

	#endregion Public functions

	private static AudioController GetOrCreate()
	{
		if (instance == null)
		{
			GameObject controllerObject = new GameObject("AudioController");
			controllerObject.AddComponent<AudioController>();
		}
		return instance;
	}

	private AudioSource PlayItem(string audioID, bool asMusic, int depth)
	{
		AudioItem item = FindItem(audioID);
		if (item == null)
		{
			AudioClip clip = Resources.Load<AudioClip>(AudioResourcesFolder + audioID);
			if (clip == null)
			{
				Debug.LogWarning("AudioController: no audio \"" + audioID + "\".");
				return null;
			}
			return PlayClip(audioID, clip, 1f, asMusic, asMusic);
		}
		List<AudioSubItem> chosen = PickSubItems(item);
		AudioSource first = null;
		for (int i = 0; i < chosen.Count; i++)
		{
			AudioSubItem subItem = chosen[i];
			AudioSource source = null;
			if (subItem.SubItemType == AudioSubItemType.Item)
			{
				if (depth < MaxItemDepth && !string.IsNullOrEmpty(subItem.ItemModeAudioID))
				{
					source = PlayItem(subItem.ItemModeAudioID, asMusic, depth + 1);
				}
			}
			else if (subItem.Clip != null)
			{
				source = PlayClip(audioID, subItem.Clip, item.Volume * subItem.Volume, asMusic || item.Loop, asMusic);
			}
			if (first == null)
			{
				first = source;
			}
		}
		return first;
	}

	private AudioItem FindItem(string audioID)
	{
		for (int i = 0; i < audioItems.Count; i++)
		{
			if (audioItems[i] != null && audioItems[i].Name == audioID)
			{
				return audioItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The sub items to play this time, by the item's pick mode.
	/// </summary>
	private static List<AudioSubItem> PickSubItems(AudioItem item)
	{
		List<AudioSubItem> chosen = new List<AudioSubItem>();
		int count = item.subItems == null ? 0 : item.subItems.Count;
		if (count == 0 || item.SubItemPickMode == AudioPickSubItemMode.Disabled)
		{
			return chosen;
		}
		int index;
		switch (item.SubItemPickMode)
		{
		case AudioPickSubItemMode.AllSimultaneously:
			chosen.AddRange(item.subItems);
			return chosen;
		case AudioPickSubItemMode.TwoSimultaneously:
			index = UnityEngine.Random.Range(0, count);
			chosen.Add(item.subItems[index]);
			if (count > 1)
			{
				chosen.Add(item.subItems[(index + UnityEngine.Random.Range(1, count)) % count]);
			}
			return chosen;
		case AudioPickSubItemMode.Sequence:
			index = (item.lastChosen + 1) % count;
			break;
		case AudioPickSubItemMode.SequenceWithRandomStart:
			index = item.lastChosen < 0 ? UnityEngine.Random.Range(0, count) : (item.lastChosen + 1) % count;
			break;
		case AudioPickSubItemMode.StartLoopSequenceWithFirst:
			// The first sub item plays once; after it the others play in turn.
			index = item.playCount == 0 || count == 1 ? 0 : 1 + (item.playCount - 1) % (count - 1);
			break;
		case AudioPickSubItemMode.RandomNotSameTwice:
			index = UnityEngine.Random.Range(0, count);
			if (count > 1 && index == item.lastChosen)
			{
				index = (index + UnityEngine.Random.Range(1, count)) % count;
			}
			break;
		case AudioPickSubItemMode.RandomNotSameTwiceOddsEvens:
		{
			// Odd and even positions take turns; within a turn the pick is random.
			int parity = item.lastChosen < 0 ? UnityEngine.Random.Range(0, 2) : 1 - item.lastChosen % 2;
			int candidates = (count - parity + 1) / 2;
			index = candidates > 0 ? parity + 2 * UnityEngine.Random.Range(0, candidates) : 0;
			break;
		}
		default:
			index = UnityEngine.Random.Range(0, count);
			break;
		}
		item.lastChosen = index;
		item.playCount++;
		chosen.Add(item.subItems[index]);
		return chosen;
	}

	private AudioSource PlayClip(string audioID, AudioClip clip, float volume, bool loop, bool asMusic)
	{
		PlayingAudio playing = asMusic ? MusicSlot(audioID) : FreeSound(audioID);
		playing.baseVolume = Mathf.Clamp01(volume);
		playing.source.clip = clip;
		playing.source.loop = loop;
		ApplyVolume(playing, asMusic ? MusicVolume : SoundVolume);
		playing.source.Play();
		return playing.source;
	}

	/// <summary>
	/// The one source music plays on.
	/// </summary>
	private PlayingAudio MusicSlot(string audioID)
	{
		if (music == null || music.source == null)
		{
			music = CreatePlaying(audioID);
		}
		music.audioID = audioID;
		return music;
	}

	/// <summary>
	/// A source that plays nothing now, reused for audioID; a new one when all are busy.
	/// </summary>
	private PlayingAudio FreeSound(string audioID)
	{
		for (int i = 0; i < sounds.Count; i++)
		{
			if (sounds[i].source != null && !sounds[i].source.isPlaying)
			{
				sounds[i].audioID = audioID;
				return sounds[i];
			}
		}
		PlayingAudio playing = CreatePlaying(audioID);
		sounds.Add(playing);
		return playing;
	}

	private PlayingAudio CreatePlaying(string audioID)
	{
		GameObject sourceObject = new GameObject("Audio " + audioID);
		sourceObject.transform.SetParent(transform, false);
		AudioSource source = sourceObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		return new PlayingAudio { audioID = audioID, source = source };
	}

	private void ApplyVolume(PlayingAudio playing, float settingVolume)
	{
		if (playing == null || playing.source == null)
		{
			return;
		}
		playing.source.volume = playing.baseVolume * settingVolume;
		playing.source.mute = settingVolume <= 0f;
	}
}
