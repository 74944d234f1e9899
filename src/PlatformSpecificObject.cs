using UnityEngine;
using UnityEngine.SceneManagement;

public class PlatformSpecificObject : MonoBehaviour
{
    public ObjectState androidOverride;
    public ObjectState iosOverrride;
    public ObjectState tvosOverride;
    /// <summary>
    /// None leaves the object's active state as set in the scene.
    /// </summary>
    public ObjectState defaultState = ObjectState.Enabled;

    // This is placed here as Mono attributes must be defined in the file of the class name().
    // Without moving the State enum out of the class, this is what Unity requires.
    public enum ObjectState
    {
        None,
        Enabled,
        Disabled
    }

    private void Awake()
    {
        // The value stays null when both checks are None, and then the active state is not
        // touched.
        bool? setState = null;
        if(defaultState == ObjectState.Enabled)
        {
            setState = true;
        }
        else if(defaultState == ObjectState.Disabled)
        {
            setState = false;
        }

        // The override is applied after the default, so when it is set it takes precedence.
        ObjectState platformOverride = ObjectState.None;
#if UNITY_ANDROID
        platformOverride = androidOverride;
#elif UNITY_TVOS
        platformOverride = tvosOverride;
#elif UNITY_IOS
        platformOverride = iosOverrride;
#endif
        if(platformOverride == ObjectState.Enabled)
        {
            setState = true;
        }
        else if(platformOverride == ObjectState.Disabled)
        {
            setState = false;
        }

        if(setState != null)
        {
            gameObject.SetActive(setState.Value);
        }
   }
}
