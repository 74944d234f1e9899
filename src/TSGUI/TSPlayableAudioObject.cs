using System;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// A sound a GUI element plays (a button's click, for example): its UI events call Play, and
	/// the sound is handed to onPlayAudio, which the game points at its audio player. With no
	/// receiver set, nothing plays.
	/// </summary>
	public class TSPlayableAudioObject : MonoBehaviour
	{
		/// <summary>
		/// Receives the name of each sound a GUI element asks for.
		/// </summary>
		public static Action<string> onPlayAudio;

		[SerializeField] private string audioClipName;
		[SerializeField] private bool playOnEnable;

		private void OnEnable()
		{
			if (playOnEnable)
			{
				Play();
			}
		}

		public void Play()
		{
			if (string.IsNullOrEmpty(audioClipName) || onPlayAudio == null)
			{
				return;
			}
			onPlayAudio(audioClipName);
		}
	}
}
