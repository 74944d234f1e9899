/*
 * Drives a second camera that follows the main camera with scaled movement, a remapped field of
 * view and a softly limited height, and swaps the active light probe groups only while it renders.
 * LateUpdate recomputes the pose only after the main camera's position has changed. OnPreRender
 * turns the foreground probes off and the background or editor probes on, and OnPostRender
 * restores them and blits any target texture to the screen. The camera is switched off while a
 * scene loads, and its pose is never updated on low-end devices.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BackgroundCamera : SingleSceneSingleton<BackgroundCamera>
{
    public Vector3 MovementRatio;
    public Vector3 Offset;
    public float VerticalLimit = 0;

    [RangeAttribute(0.01f, 0.99f)]
    public float FOVModifier = 0.5f; //modifies the velocity of FOV changing from main camera to background camera - 0.5f = 1,1 ratio.

    public float LimitFalloff = 2;

    [SerializeField]
    private LightProbes BackgroundProbes;

    [SerializeField]
    private LightProbes ForegroundProbes;

    [SerializeField]
    private LightProbes EditorBGProbes;

    [SerializeField]
    private Camera cameraComponent;

    private Camera cachedMainCamera;

    private Vector3 lastCachedCameraPosition = Vector3.zero;

    private bool lowendBackground;

    protected override void Awake()
    {
        // Registers this component as the singleton instance before anything else can query it.
        SetInstance(this);

        if (cameraComponent == null)
        {
            cameraComponent = GetComponent<Camera>();
        }

        // All three probe groups are required, because the render callbacks toggle each one
        // without null checks.
        if (!BackgroundProbes || !ForegroundProbes || !EditorBGProbes)
            throw new System.NullReferenceException("Need background, foreground and editor probes.");

        // Read once, so a change to the device flag after Awake has no effect.
        lowendBackground = GameController.IsLowEndDevice;
    }

	void OnEnable()
	{
		cachedMainCamera = Camera.main;
	}

    void LateUpdate()
    {
        // Disabling the camera while loading also stops its render callbacks, but LateUpdate keeps
        // running so the camera can come back on afterwards.
        cameraComponent.enabled = !LoadSceneLoader.IsLoading;
        if (!cameraComponent.enabled || lowendBackground)
            return;
        
        if (cachedMainCamera == null)
		{
			cachedMainCamera = Camera.main;
		}
		
        if (cachedMainCamera != null)
        {
            Vector3 newCameraPosition = cachedMainCamera.transform.position;
            // Pose and field of view are refreshed only when the main camera's position changes,
            // not when it only rotates or changes its field of view.
            if (lastCachedCameraPosition != newCameraPosition)
            {
				//Calculate FOV
				float rate = cachedMainCamera.fieldOfView / 180f;
				// Example: a main FOV of 60 gives rate 1/3, and with modifier 0.5 the numerator is
				// 1/6 and the denominator 1/3, giving (1/6)/(1/2)*180 = 60, so the FOV is
				// unchanged; with modifier 0.75 the same input gives 108. The 0.01 to 0.99 range
				// keeps both terms above zero.
				float numerator = rate * FOVModifier;
				float denominator = (1 - rate) * (1 - FOVModifier);
				cameraComponent.fieldOfView = ( numerator / ( numerator + denominator ) ) * 180f;
                
                //Calculate position
                Vector3 newLocalPosition = newCameraPosition;

                // Offset is removed before scaling, so MovementRatio scales the distance from
                // Offset rather than from the world origin.
                newLocalPosition -= Offset;

                newLocalPosition.x = newLocalPosition.x * MovementRatio.x;
                newLocalPosition.z = newLocalPosition.z * MovementRatio.z;

                //The entire vertical range of motion does not have a linear ratio (yeah, they are lies, all lies, trust no one)
                //So, the camera offset height is capped with some cheeky logarithmic curve, so it flattens at the upper edges
                newLocalPosition.y = (Mathf.Log(Mathf.Pow(LimitFalloff, (newLocalPosition.y * MovementRatio.y) - VerticalLimit) + 1, LimitFalloff) + VerticalLimit);

                // From the height formula above, with LimitFalloff 2 and VerticalLimit 0, a scaled
                // height of 3 gives log2(9) ≈ 3.17 and -3 gives log2(1.125) ≈ 0.17: heights well
                // above the limit pass almost unchanged, and heights below it flatten towards it.
                // LimitFalloff must be positive and not 1 to be a valid log base.
                transform.localPosition = newLocalPosition;
                
                //smooth movements mean glitches, glitches are bad for health
                transform.localRotation = cachedMainCamera.transform.rotation;

                lastCachedCameraPosition = newCameraPosition;
            }
        }
    }

    void OnPreRender()
    {
        if(!cameraComponent.enabled || cachedMainCamera == null)
            return;
        
        // Only during this camera's render are the foreground probes off and either the editor
        // probes (level editor, outside test play) or the background probes on.
        ForegroundProbes.enabled = false;
        if (LevelManager.Instance != null &&
            LevelManager.Instance.IsLevelEditor && !LevelManager.Instance.IsLevelEditorTesting)
        {
            EditorBGProbes.enabled = true;
        }
        else
        {
            BackgroundProbes.enabled = true;
        }
    }

    void OnPostRender()
    {
        // Every probe group is reset here, whichever one OnPreRender enabled, so the main camera
        // renders with the foreground probes.
        EditorBGProbes.enabled = false;
        BackgroundProbes.enabled = false;
        ForegroundProbes.enabled = true;

       if(cameraComponent.targetTexture != null)
       {
            // When the camera renders into a texture, that texture is copied to the screen after
            // the probes are restored.
            Graphics.Blit(cameraComponent.targetTexture, null);
       }
    }
}
