/*
 * Keeps a static AudioListener reference, filled by Awake or, failing that, by a scene search in
 * Get.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class AudioListenerUtil : MonoBehaviour
{
    private static AudioListener audioListener;

    private void Awake()
    {
        audioListener = GetComponent<AudioListener>();
    }

    public static AudioListener Get()
    {
	    // Unity's null check also treats a destroyed listener as null, so a fresh search replaces
	    // it.
	    if (audioListener == null)
	    {
	        audioListener = FindObjectOfType<AudioListener>();
	    }

	    return audioListener;
    }
}
