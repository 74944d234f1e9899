using UnityEngine;


	/// <summary>
	/// Plays an audio clip when enabled on a Game Object.  This component only plays clips through AudioController and will stop the clip if the Game Object is disabled. Placing this on a pooled Game Object is a good way to hear variance in effect sounds without the need to track down when to play a specific sound effect; such as rocket fire.
	/// </summary>
	public class PlayAudio : MonoBehaviour
	{
		[SerializeField]
		PlayStyle Style;
		[SerializeField]
		string AudioString;
		
		/// <summary>
		/// This plays on every enable, so a pooled object plays its clip again each time it is
		/// reused.
		/// </summary>
		void OnEnable()
		{
			// An unset Style is Effect, because Effect is the first enum value.
			switch (Style)
			{
				case PlayStyle.Effect:
					AudioController.Play(AudioString);
				break;
				case PlayStyle.Music:
					AudioController.PlayMusic(AudioString);
				break;
			}
		}
		
		void OnDisable()
		{
			// The MonoBehaviour.OnDisable() method is called when the application is shutting down.  PlayAudio uses AudioController to stop the audio; however, AudioController is
			// a singleton that may already be destroyed.  If AudioController is still alive, continue; if it is dead, then return.
			if (AudioController.Instance == null)
			{
				return;
			}
			
			switch (Style)
			{
				case PlayStyle.Effect:
					AudioController.Stop(AudioString);
				break;
				case PlayStyle.Music:
					// StopMusic is given no clip name, unlike Stop for effects.
					AudioController.StopMusic();
				break;
			}
		}

    /// <summary>
    /// The order of these values is the order Unity stores for the serialized Style field.
    /// Reordering them changes the style of existing objects.
    /// </summary>
    enum PlayStyle
    {
      Effect,
      Music
    }
	}
