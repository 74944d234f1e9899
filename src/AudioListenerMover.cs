/*
 * Each frame, moves the scene's audio listener onto this object's transform, copying position,
 * rotation or both as the two serialized flags select.
 */
using UnityEngine;

public class AudioListenerMover : MonoBehaviour
{
    [SerializeField]
    private bool copyPosition = true;

    [SerializeField]
    private bool copyRotation = true;

	void Update ()
	{
	    var audioListener = AudioListenerUtil.Get();
	    // Does nothing for this frame when no listener can be found in the scene.
	    if (audioListener != null)
	    {
	        if (copyPosition && copyRotation)
	        {
	            audioListener.transform.SetPositionAndRotation(transform.position, transform.rotation);
	        }
	        else
	        {
                if (copyPosition)
                    audioListener.transform.position = transform.position;
                if (copyRotation)
                    audioListener.transform.rotation = transform.rotation;                
	        }
	    }
	}
}
