/*
 * Replays a recorded run as a ghost. A recording's bytes are decoded into timestamped pose
 * samples, a character and a ride are picked and loaded through ResourceLoader, and each frame the
 * transform is set to a pose interpolated at a recording time. That time follows game time, or in
 * GameMode.Normal is warped toward the physical player. Loading runs through chained coroutines
 * and callbacks, and didFinishLoading is set once both instances exist and the ghost shaders are
 * applied. When the clock reaches the last sample, the trigger collider is enabled and a short
 * break animation plays until the player hits the trigger or one second passes, after which
 * OnDidFinishGhost fires; unless the ghost is observed, it has no active colliders, its bodies
 * sleep and its materials fade with distance to the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using StringExt;
using Newtonsoft.Json;
using UnityEngine;

public class GhostPlayer : MonoBehaviour, IPlayer
{
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    private GameController GameController
    {
        get { return GameController.Instance; }
    }

    /// <summary>
    /// Largest world x the ghost has reached since the last ResetGhost; UpdatePosition raises it on
    /// each played frame.
    /// </summary>
    public float FurthestDistance { get; private set; }
    public bool IsFullyInitialized
    {
        get { return didFinishLoading; }
    }

    private bool IsObservingGhost
    {
        get { return GameController.IsObserving; }
    }

    Transform IPlayer.characterContainer => characterContainer;

    Rigidbody IPlayer.Rigidbody => Rigidbody;

    SpringDynamics IPlayer.SpringDynamics => SpringDynamics;
    public bool IsMenuPlayer { get { return false; } }
    /// <summary>
    /// Invoked when PlayGhostDeathRoutine ends, whether it timed out or the trigger collider was
    /// turned off.
    /// </summary>
    public Action OnDidFinishGhost;

    [SerializeField] private Transform characterContainer;
    [SerializeField] private Transform rideContainer;
    [SerializeField] private Rigidbody Rigidbody;
    [SerializeField] private SpringDynamics SpringDynamics;
    [SerializeField] private Shader ghostShader;
    [SerializeField] private Collider destructibleCollider;
    [SerializeField] private AnimationCurve ghostBreakCurve;
    [SerializeField] private GhostPlayerTrigger ghostPlayerTrigger;

    [SerializeField]
    private List<DeathCurves> ghostDeathCurves = new List<DeathCurves>();

    [Serializable]
    public class DeathCurves
    {
        public AnimationCurve posX;
        public AnimationCurve posY;
        public AnimationCurve posZ;
    }
    
    /// <summary>
    /// Last fade value written to the ghost materials; -1 lies outside the produced range of 0.5 to
    /// 1, so the first Update after InternalInit always writes.
    /// </summary>
    private float lastSetAlpha = -1f;
    /// <summary>
    /// Renderers whose materials got the ghost shader; a renderer is added once per swapped
    /// material, so it can appear more than once.
    /// </summary>
    private List<Renderer> ghostRenderers = new List<Renderer>();

    [HideInInspector] public Ride RideInstance;
    private Character CharInstance;
    private bool didFinishLoading;
    /// <summary>
    /// Squared distance at which the distance term of the fade reaches one half; see Update.
    /// </summary>
    private const float C_halfAlphaDistSqr = 1f;

    /// <summary>
    /// Index of the final sample in loadedRecording; GetPositionForGameTime stops its scan there.
    /// </summary>
    private int maxLoadedRecordingIndexNr;
    /// <summary>
    /// Final sample of the loaded recording; UpdatePosition compares against it by reference to
    /// detect the end of playback.
    /// </summary>
    private RecordObject lastRecordObj;

    private RecordObject[] cachedRecording;
    private RecordObject[] loadedRecording;
    private CheckpointObject[] cachedCheckpointData;
    private CheckpointObject[] loadedCheckpointData;

    /// <summary>
    /// Reused result object for interpolated poses; each GetPositionForGameTime call overwrites it,
    /// so a returned pose is only valid until the next call.
    /// </summary>
    RecordObject cachedRecordObj = new RecordObject();
    float calculatedTimeOffset = 0f;

    /// <summary>
    /// Time warp added per world unit of x lead: a player 10 units ahead gives a factor of 1.1.
    /// </summary>
    const float rubberBandingDistanceFactor = 0.01f;
    private bool useRubberBanding = true;
    /// <summary>
    /// Bounds on the warp factor, so the ghost clock runs between 75% and 125% of frame time.
    /// </summary>
    const float minRubberBandingTimeWarp = 0.75f;
    const float maxRubberBandingTimeWarp = 1.25f;

    /// <summary>
    /// Position on the recording's timeline, in seconds, at which the pose is sampled.
    /// </summary>
    [SerializeField] private float currentRecordingTime;
    private bool didFinishGhost = false;
    private Coroutine ghostBreakRoutine = null;

    Vector3 newpos;
    Vector3 Velocity;
    Vector3 oldpos;

    bool isPlaying = false;
    
    /// <summary>
    /// Timestamp of the last sample, or float.MaxValue before any recording has been processed.
    /// </summary>
    public float TotalDuration
    {
        get
        {
            if (lastRecordObj != null)
            {
                return lastRecordObj.timestamp;
            }

            return float.MaxValue;
        }
    }

    private void Awake()
    {
        FurthestDistance = 0;
        // Seeds the previous position, so the first velocity sample is measured from the spawn
        // point.
        oldpos = transform.position;
    }

    string rideIdentifier = string.Empty;
    string characterIdentifier = string.Empty;
    /// <summary>
    /// Starts the asynchronous load of the named character and ride; each completion goes through
    /// its own callback and ends in Init.
    /// </summary>
    public void InitByIds(string characterIdentifier, string rideIdentifier)
    {
        StartCoroutine(InternalInitByIds(characterIdentifier, rideIdentifier));
    }

    /// <summary>
    /// Requests the character first, waits one frame, then requests the ride; the identifiers are
    /// stored for the ghost shader checks in InternalInit.
    /// </summary>
    public IEnumerator InternalInitByIds(string characterIdentifier, string rideIdentifier)
    {
        Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + characterIdentifier,
            OnCharacterLoaded);

        yield return null;

        Singleton<ResourceLoader>.Instance.Load("Player/Rides/" + rideIdentifier,
            OnRideLoaded);

        this.rideIdentifier = rideIdentifier;
        this.characterIdentifier = characterIdentifier;
        yield break;
    }

    /// <summary>
    /// Returns the first checkpoint entry with a matching ID; loadedCheckpointData must already be
    /// filled by ProcessBytesAndInitialize.
    /// </summary>
    public bool TryGetTimestampForCheckpoint(string checkpointID, out float timeStamp)
    {
        foreach (var checkpointData in loadedCheckpointData)
        {
            if (checkpointData.checkpointID != checkpointID) { continue; }
            timeStamp = checkpointData.timestamp;
            return true;
        }

        timeStamp = 0;
        return false;
    }

    /// <summary>
    /// Used when the requested character asset loads as null; the fallback identifier comes from
    /// the data sheet settings.
    /// </summary>
    void LoadFallbackCharacter()
    {
        string charIdentifier = DataSheet.Settings.Get("fallback_character_identifier");
        Singleton<ResourceLoader>.Instance.Load("Player/Characters/" + charIdentifier,
            (obj) =>
            {
                InitializeCharacter(obj as CharacterScriptable);
            });
    }

    void LoadFallbackRide()
    {
        string rideIdentifier = DataSheet.Settings.Get("fallback_ride_identifier");
        Singleton<ResourceLoader>.Instance.Load("Player/Rides/" + rideIdentifier,
            (obj) =>
            {
                Init(obj as GameObject);
            });
    }

    /// <summary>
    /// ResourceLoader callback: a null result switches to the fallback character instead of
    /// initializing.
    /// </summary>
    void OnCharacterLoaded(UnityEngine.Object charData)
    {
        if (charData == null)
        {
            LoadFallbackCharacter();
        }
        else
        {
            InitializeCharacter(charData as CharacterScriptable);
        }
    }

    void OnRideLoaded(UnityEngine.Object ridePrefab)
    {
        if (ridePrefab == null)
        {
            LoadFallbackRide();
        }
        else
        {
            Init(ridePrefab as GameObject);
        }
    }

    /// <summary>
    /// Reuses the current character instance when its prefab matches and replaces it otherwise,
    /// then reruns InternalInit without a ride prefab, so IK, shaders and the loaded flag are set
    /// once both parts exist.
    /// </summary>
    public void InitializeCharacter(CharacterScriptable characterData)
    {
        if (characterData != null)
        {
            // With a different prefab the old instance is destroyed, or two characters would sit
            // in the container.
            if (CharInstance != null &&
                CharInstance.CharData.Prefab != characterData.Prefab)
            {
                Destroy(CharInstance.gameObject);
                CharInstance = null;
            }

            if (CharInstance == null)
            {
                GameObject characterInstance = Instantiate(characterData.Prefab, Vector3.zero, Quaternion.identity);
                CharInstance = characterInstance.GetComponent<Character>();
            }

            CharInstance.Init(characterData);
            // Passing false keeps the zero spawn position as a local offset, placing the character
            // at the container's origin.
            CharInstance.transform.SetParent(characterContainer.transform, false);

            // A replayed ghost must not collide with or push anything, so its colliders are
            // disabled and its bodies slept; an observed ghost keeps its physics.
            if (!IsObservingGhost)
            {
                Collider[] charColliders = CharInstance.GetComponentsInChildren<Collider>();
                foreach (var col in charColliders)
                {
                    col.enabled = false;
                }

                Rigidbody[] charRigidbodies = CharInstance.GetComponentsInChildren<Rigidbody>();
                foreach (var body in charRigidbodies)
                {
                    // Sleep rigidbody for when it's the ghost.
                    body.Sleep();
                }
            }

            // A disabled component gets no Unity update callbacks, so the ghost's pose comes only
            // from the recording.
            CharInstance.enabled = false;
        }

        Init(null);
    }

    private void Init(GameObject ridePrefab)
    {
        StartCoroutine(InternalInit(ridePrefab));
    }

    /// <summary>
    /// Runs after either load completes. With a prefab it swaps in a new ride; one frame later it
    /// applies layers and, if both character and ride exist, wires IK, ghost shaders and cameras.
    /// </summary>
    IEnumerator InternalInit(GameObject ridePrefab)
    {
        // Forces the next Update to write the fade value to the new materials.
        lastSetAlpha = -1f;

        if (ridePrefab != null)
        {
            if (RideInstance != null)
            {
                Destroy(RideInstance.gameObject);
            }

            GameObject rideInstance = Instantiate(ridePrefab, Vector3.zero, Quaternion.identity);
            RideInstance = rideInstance.GetComponent<Ride>();

            if (RideInstance != null)
            {
                RideInstance.transform.SetParent(rideContainer.transform, false);
                RideInstance.enabled = false;

                if (!IsObservingGhost)
                {
                    Collider[] rideColliders = RideInstance.GetComponentsInChildren<Collider>();
                    foreach (var col in rideColliders)
                    {
                        col.enabled = false;
                    }

                    Rigidbody[] rideRigidbodies = RideInstance.GetComponentsInChildren<Rigidbody>();
                    foreach (var body in rideRigidbodies)
                    {
                        // Sleep rigidbody for when it's the ghost.
                        body.Sleep();
                    }
                }
            }
        }

        yield return null;

        if (!IsObservingGhost)
        {
            // The whole hierarchy goes to Ghost first and the trigger's collider is moved to
            // Obstacle afterwards; in the reverse order the recursive call would overwrite the
            // trigger's layer.
            gameObject.SetLayerRecursively(LayerMask.NameToLayer("Ghost"));
            ghostPlayerTrigger.SetLayer(LayerMask.NameToLayer("Obstacle"));
            destructibleCollider.enabled = false;
        }
        else
        {
            destructibleCollider.enabled = true;
        }

        // Runs only when both parts exist: the first callback to finish skips this block, and the
        // second one completes loading.
        if (CharInstance != null && RideInstance != null)
        {
            CharInstance.RideIK = RideInstance.GetComponent<RideIKController>();
            CharInstance.InitIK();

            bool compatibleCharForGhost =
                DataSheet.Characters.IsCompatibleWithGhostShader(characterIdentifier);
            if (compatibleCharForGhost)
            {
                Renderer[] charRenderers = CharInstance.GetComponentsInChildren<Renderer>();
                foreach (var rend in charRenderers)
                {
                    if (rend == null)
                    {
                        continue;
                    }

                    if (rend is MeshRenderer || rend is SkinnedMeshRenderer)
                    {
                        // Renderer.materials returns this renderer's own material instances, so
                        // the shader swap leaves the shared assets untouched.
                        foreach (var mat in rend.materials)
                        {
                            if (mat == null)
                            {
                                continue;
                            }

                            // Materials whose name starts with NULL keep their shader and are not
                            // registered for fading.
                            if (mat.name.StartsWithFast("NULL"))
                            {
                                continue;
                            }

                            mat.shader = ghostShader;
                            ghostRenderers.Add(rend);
                        }
                    }
                }
            }

            bool compatibleRideForGhost =
                DataSheet.Rides.IsCompatibleWithGhostShader(rideIdentifier);
            if (compatibleRideForGhost)
            {
                Renderer[] rideRenderers = RideInstance.GetComponentsInChildren<Renderer>();
                foreach (var rend in rideRenderers)
                {
                    if (rend == null)
                    {
                        continue;
                    }

                    if (rend is MeshRenderer || rend is SkinnedMeshRenderer)
                    {
                        foreach (var mat in rend.materials)
                        {
                            if (mat == null)
                            {
                                continue;
                            }

                            if (mat.name.StartsWithFast("NULL"))
                            {
                                continue;
                            }

                            mat.shader = ghostShader;
                            ghostRenderers.Add(rend);
                        }
                    }
                }
            }

            // An observed ghost drives the main camera through its ride's following camera,
            // switched with a zero-length blend.
            if (GameController.IsObserving)
            {
                RideInstance.FollowingCamera.gameObject.SetActive(true);
                LevelManager.Instance.MainCamera.SetCamera(RideInstance.FollowingCamera,
                    0f, MainCamera.Blender.FadeCurve.Smooth);
            }
            else
            {
                RideInstance.FollowingCamera.gameObject.SetActive(false);
            }

            CharInstance.FollowingCamera.gameObject.SetActive(false);

            // Set only here; until it is true, Update skips fading and the reset check.
            didFinishLoading = true;
        }
    }

    /// <summary>
    /// Loads the recording for the player's selected track as a TextAsset; if the asset is missing,
    /// the load callback logs and throws instead of calling back.
    /// </summary>
    private void GetBytesFromRecordingFile(Action<byte[]> bytesCallback)
    {
        string recordingName = GameController.Instance.GetPlayerSelectedTrackResourceName();
        
        Singleton<ResourceLoader>.Instance.Load("Track Data/Recordings/" + recordingName,
            (obj) =>
            {
                TextAsset recordingRawText = obj as TextAsset;
                if (recordingRawText == null)
                {
                    Debug.LogError("Ghost Recording could not be loaded: " + recordingName);
                    throw new NullReferenceException("Ghost recording could not be loaded with filename: " + recordingName);
                }

                if (bytesCallback != null)
                {
                    bytesCallback(recordingRawText.bytes);
                }
            });
    }

    /// <summary>
    /// Given bytes are decoded directly and null bytes load the track's recording file. In the
    /// tutorial, or with null bytes in a daily mode, the ghost is marked loaded with no recording,
    /// so PlayRecording stays a no-op.
    /// </summary>
    public void LoadRecording(byte[] bytes)
    {
        if (Tutorial.IsActive)
        {
            didFinishLoading = true;
            return;
        }
        // Cleared first, so PlayRecording refuses to start until the new data has been processed.
        loadedRecording = null;

        if (bytes == null)
        {
            if (GameController.GameMode == GameMode.DailyChallenge || GameController.GameMode == GameMode.DailyScoreChallenge)
            {
                didFinishLoading = true;
                return;
            }

            GetBytesFromRecordingFile((loadedBytes) =>
            {
                ProcessBytesAndInitialize(loadedBytes);
            });
        }
        else
        {
            ProcessBytesAndInitialize(bytes);
        }
    }

    /// <summary>
    /// Decodes the bytes, picks character and ride identifiers, starts their load and fills the
    /// sample and checkpoint arrays; the arrays are ready on return, while the models arrive later.
    /// </summary>
    private void ProcessBytesAndInitialize(byte[] bytes)
    {
        RecordingContainerBinary ghostResult = RecordingContainerBinary.ToObject(bytes);

        int levelIndex = (int)PlayerData.selectedLevelIndex;

        // ALL GHOSTS
        string charId = ghostResult.characterId;
        string rideId = ghostResult.rideId;
        
        // Normal Levels
        if (GameController.GameMode != GameMode.DailyChallenge && !GameController.IsObserving && GameController.GameMode != GameMode.DailyScoreChallenge)
        {
            // Outside daily modes and when not observing, the level's configured ghost identifiers
            // replace those stored in the recording.
            charId = DataSheet.Levels.GetGhostCharacterIdForLevelBasedOnSex(levelIndex);
            rideId = DataSheet.Levels.GetGhostRideIdForLevel(levelIndex);
        }

        // When enabled in settings and outside daily modes, a random override may replace either
        // identifier independently; an empty override keeps the current one.
        if (DataSheet.Settings.GetBool("ghost_override_charride_enabled") &&
            GameController.GameMode != GameMode.DailyChallenge &&
            GameController.GameMode != GameMode.DailyScoreChallenge)
        {
            string charIdOverride = DataSheet.Settings.GetRandomOverrideGhostCharacter();
            if (!string.IsNullOrEmpty(charIdOverride))
            {
                charId = charIdOverride;
            }

            string rideIdOverride = DataSheet.Settings.GetRandomOverrideGhostRide();
            if (!string.IsNullOrEmpty(rideIdOverride))
            {
                rideId = rideIdOverride;
            }
        }

        // Both identifiers are needed for the load paths; if either is empty, processing stops
        // with an exception before any array is filled.
        if (string.IsNullOrEmpty(charId) || string.IsNullOrEmpty(rideId))
        {
            throw new Exception("Unable to get identifiers");
        }

        InitByIds(charId, rideId);

        // Each binary sample becomes a new RecordObject, so the reference check against
        // lastRecordObj works on these objects.
        cachedRecording = new RecordObject[ghostResult.recordingArray.Length];
        for (int i = 0; i < ghostResult.recordingArray.Length; i++)
        {
            cachedRecording[i] = new RecordObject(ghostResult.recordingArray[i]);
        }

        cachedCheckpointData = new CheckpointObject[ghostResult.checkpointArray.Length];
        Array.Copy(ghostResult.checkpointArray, cachedCheckpointData, cachedCheckpointData.Length);

        loadedRecording = cachedRecording;
        loadedCheckpointData = cachedCheckpointData;

        // The final index and sample drive both TotalDuration and end-of-playback detection.
        maxLoadedRecordingIndexNr = loadedRecording.Length - 1;
        lastRecordObj = loadedRecording[maxLoadedRecordingIndexNr];
    }


    /// <summary>
    /// Destroys the spawned character and ride as well as this object.
    /// </summary>
    public void Cleanup()
    {
        if (RideInstance != null)
        {
            Destroy(RideInstance.gameObject);
        }

        if (CharInstance != null)
        {
            Destroy(CharInstance.gameObject);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Prepares a new run: rubber banding only in GameMode.Normal, trigger off, furthest distance
    /// cleared, clock synced to game time and any running break animation stopped.
    /// </summary>
    internal void ResetGhost()
    {
        if (GameController.Instance.GameMode == GameMode.Normal)
        {
            useRubberBanding = true;
        }
        else
        {
            useRubberBanding = false;
        }

        didFinishGhost = false;
        ghostPlayerTrigger.SetCollider(false);
        FurthestDistance = 0;

        currentRecordingTime = LevelManager.Instance.GameTime;
        
        if (ghostBreakRoutine != null)
        {
            StopCoroutine(ghostBreakRoutine);
            ghostBreakRoutine = null;
        }
    }

    /// <summary>
    /// Velocity from the change in position since the last frame: moving 0.5 units in a 0.02 s
    /// frame gives 25 units per second.
    /// </summary>
    private void CalculateVelocity()
    {
        newpos = this.transform.position;
        Vector3 delta = newpos - oldpos;

        Velocity = delta / Time.deltaTime;

        oldpos = newpos;
        newpos = this.transform.position;
    }
    
    /// <summary>
    /// While the ghost is unfinished, advances the clock, places the transform on the interpolated
    /// pose and updates derived state; once it is finished, starts the break animation a single
    /// time.
    /// </summary>
    private void UpdatePosition()
    {
        if (!isPlaying) { return; }

        if (!didFinishGhost)
        {
            // Stops any break animation left from an earlier finish, so it cannot fight the
            // replayed pose.
            if (ghostBreakRoutine != null)
            {
                StopCoroutine(ghostBreakRoutine);
                ghostBreakRoutine = null;
            }
            
            UpdateRecordingTime();
            RecordObject recordObj = GetPositionForGameTime(currentRecordingTime);

            transform.SetPositionAndRotation(recordObj.position, recordObj.rotation);
            CalculateVelocity();
            
            // Sets a global shader vector that leans the flame away from the motion: at rest it is
            // (0, 0.5, 0), and 10 units per second along x gives (-1, 0.5, 0).
            Shader.SetGlobalVector(UphillRushHash.SHADER_UNIVERSALFLAME, Vector3.up*0.5f - Velocity*0.1f);

            if (GameController.IsObserving)
            {
                // Observed daily ghosts also drive track updates from their position; in the score
                // variant they also push the sample's score to the score manager.
                if (GameController.GameMode == GameMode.DailyChallenge)
                {
                    // Observing a daily challenge ghost.
                    TrackManager.Instance.EndlessUpdate(transform.position);
                }
                else if (GameController.GameMode == GameMode.DailyScoreChallenge)
                {
                    // Observing a daily challenge ghost.
                    TrackManager.Instance.TimeTrialUpdate(transform.position);
                    LevelManager.Instance.scoreManager.UpdateScoreFromRecord(recordObj);
                }
            }

            FurthestDistance = Mathf.Max(FurthestDistance, transform.position.x);

            // The end is reached only when GetPositionForGameTime returns the stored final sample
            // itself; interpolated results are the shared cached object and never match.
            if (recordObj != lastRecordObj)
            {
                return;
            }

            didFinishGhost = true;
            // Enabling the trigger lets the player break the finished ghost through
            // GhostPlayerTrigger.
            ghostPlayerTrigger.SetCollider(true);
        }
        else
        {
            if (ghostBreakRoutine == null)
            {
                // Started once per finish; the field stays set afterwards, so the routine is not
                // restarted until ResetGhost or an unfinished frame clears it.
                ghostBreakRoutine = StartCoroutine(PlayGhostDeathRoutine());
            }
        }
    }

    /// <summary>
    /// Runs playback even before loading completes, then fades the materials by distance to the
    /// physical player, and resets the ghost while game time is at most 0.1 s.
    /// </summary>
    void Update()
    {
        if (GameController.IsPaused)
        {
            return;
        }
        
        UpdatePosition();

        if (!IsFullyInitialized)
        {
            return;
        }

        // Without a physical player the distance is zero, which gives the strongest fade.
        Vector3 playerPos = LevelManager.Instance.PhysicalPlayer != null
            ? LevelManager.Instance.PhysicalPlayer.transform.position
            : transform.position;

        float dist;
        {
            Vector3 diff = transform.position - playerPos;
            dist = diff.sqrMagnitude;
        }
        float fadeValue;
        if (!GameController.IsObserving && !didFinishGhost)
        {
            
            // With d the squared distance, the fade is 1 - 2^(-d), remapped into 0.5 to 1: d = 0
            // gives 0.5, d = 1 gives 0.75, and large d approaches 1.
            fadeValue = 1f - Mathf.Pow(2f, -dist/ C_halfAlphaDistSqr);

            fadeValue = (fadeValue + 1f) / 2f;
        }
        else
        {
            // Observed or finished ghosts get the full value of 1.
            fadeValue = 1f;
        }

        // Materials are only written when the value changes.
        if (lastSetAlpha != fadeValue)
        {
            lastSetAlpha = fadeValue;

            for (int i = 0; i < ghostRenderers.Count; i++)
            {
                var rend = ghostRenderers[i];
                if (rend == null)
                {
                    continue;
                }
                
                Material[] rendMaterials = rend.materials;
                foreach (var mat in rendMaterials)
                {
                    if(mat == null)
                    {
                        continue;
                    }

                    mat.SetFloat(UphillRushHash.SHADER_GHOST_FADE,fadeValue);
                }
            }
        }

        // Keeps the ghost reset during the first tenth of a second of game time, so a restarted
        // run resyncs its clock and settings.
        if (LevelManager.Instance.GameTime <= 0.1f)
        {
            ResetGhost();
        }
    }

    /// <summary>
    /// Playback needs at least one sample; otherwise this does nothing.
    /// </summary>
    public void PlayRecording()
    {
        if (loadedRecording == null ||
            loadedRecording.Length == 0)
        {
            return;
        }

        isPlaying = true;
    }

    /// <summary>
    /// Samples ghostBreakCurve 300 times over t in [0, 1) and offsets x from the finish position
    /// over one second. It stops early once the trigger collider is off, then ends playback and
    /// fires OnDidFinishGhost.
    /// </summary>
    IEnumerator PlayGhostDeathRoutine()
    {
        Vector3 finishPosition = transform.position;
        List<Vector3> playDeathList = new List<Vector3>();
        int sampleCount = 300;
        for (int sample = 0; sample < sampleCount; sample++)
        {
            float posInGhostCurve = sample / (float) sampleCount;
            float posX = ghostBreakCurve.Evaluate(posInGhostCurve);

            playDeathList.Add(new Vector3(posX, 0, 0));
        }

        float duration = 1;
        float time = 0;
        while (time < duration)
        {
            if (!ghostPlayerTrigger.GetColliderState())
            {
                break;
            }

            float progress = time / duration;
            float val = Mathf.Lerp(0, sampleCount, progress);
            // Rounding can reach 300 near the end, one past the last sample, so the index is
            // clamped to 299.
            int index = Mathf.RoundToInt(val);
            if (index >= playDeathList.Count)
            {
                index = playDeathList.Count - 1;
            }

            Vector3 positionToTake = playDeathList[index];
            transform.position = finishPosition + positionToTake;
            time += Time.deltaTime;
            yield return null;
        }

        isPlaying = false;

        if (OnDidFinishGhost != null)
        {
            OnDidFinishGhost();
        }
    }

    /// <summary>
    /// Scans linearly for the sample pair around gameTime. Returns the interpolated pose in
    /// cachedRecordObj, the final sample itself once gameTime reaches its timestamp, or null for an
    /// empty recording.
    /// </summary>
    RecordObject GetPositionForGameTime(float gameTime)
    {
        if (cachedRecordObj == null)
        {
            cachedRecordObj = new RecordObject();
        }

        for (int recordObjIndex = 0; recordObjIndex <= maxLoadedRecordingIndexNr;
            recordObjIndex++)
        {
            RecordObject thisRecordObj = loadedRecording[recordObjIndex];

            RecordObject nextRecordObj = recordObjIndex == maxLoadedRecordingIndexNr
                ? thisRecordObj
                : loadedRecording[recordObjIndex + 1];

            // Only true at the final index, where next was set to this.
            if (thisRecordObj == nextRecordObj)
            {
                return thisRecordObj;
            }

            if (nextRecordObj.timestamp > gameTime)
            {
                float timestampDifferenceBetweenFrames =
                    nextRecordObj.timestamp - thisRecordObj.timestamp;
                float gameTimeDifferenceFromCurrentFrameToGameTime =
                    gameTime - thisRecordObj.timestamp;

                // Fraction of the way through the pair: samples at 1.0 and 1.2 with gameTime 1.05
                // give 0.25. Before the first timestamp it is negative, and Vector3.Lerp and
                // Quaternion.Lerp clamp it to 0.
                float percentageIn = gameTimeDifferenceFromCurrentFrameToGameTime /
                                     timestampDifferenceBetweenFrames;

                Vector3 lerpedPosition = Vector3.Lerp(thisRecordObj.position,
                    nextRecordObj.position,
                    percentageIn);
                Quaternion lerpedRotation = Quaternion.Lerp(thisRecordObj.rotation,
                    nextRecordObj.rotation,
                    percentageIn);

                cachedRecordObj.position = lerpedPosition;
                cachedRecordObj.rotation = lerpedRotation;
                cachedRecordObj.timestamp = gameTime;
                // The score is not interpolated; it takes the earlier sample's value.
                cachedRecordObj.score = thisRecordObj.score;

                return cachedRecordObj;
            }
        }

        return null;
    }

    /// <summary>
    /// Advances currentRecordingTime only while playing and while the level timer runs.
    /// </summary>
    void UpdateRecordingTime()
    {
        if (!isPlaying)
        {
            return;
        }

        if (!LevelManager.Instance.IsTimerRunning)
        {
            return;
        }

        // Without rubber banding, the ghost clock mirrors game time exactly.
        if (!useRubberBanding)
        {
            currentRecordingTime = LevelManager.Instance.GameTime;
        }
        else
        {
            if (LevelManager.Instance.PhysicalPlayer == null)
            {
                // With no player to compare against, the clock advances at unwarped frame time.
                currentRecordingTime += Time.deltaTime;
            }
            else
            {
                Vector3 playerPos = LevelManager.Instance.PhysicalPlayer.transform.position;
                Vector3 ghostPos = this.transform.position;

                float xDifferenceBetweenPlayerAndGhost = playerPos.x - ghostPos.x;
                // A player ahead in x speeds the ghost up and one behind slows it: 10 units ahead
                // gives 1.1, 30 ahead gives 1.3 clamped to 1.25, and 40 behind gives 0.6 clamped
                // to 0.75.
                float gameTimeReferenceWarpFactor = 1 +
                                                    xDifferenceBetweenPlayerAndGhost *
                                                    rubberBandingDistanceFactor;

                gameTimeReferenceWarpFactor = Mathf.Clamp(gameTimeReferenceWarpFactor,
                    minRubberBandingTimeWarp,
                    maxRubberBandingTimeWarp);

                currentRecordingTime += Time.deltaTime * gameTimeReferenceWarpFactor;
            }
        }
    }

    /// <summary>
    /// Plays one randomly chosen set of death curves; Random.Range with ints excludes the upper
    /// bound, so the index is valid whenever the list is non-empty.
    /// </summary>
    public void TriggerDeath()
    {
        int randIndex = UnityEngine.Random.Range(0, ghostDeathCurves.Count);
        DeathCurves ghostBreak = ghostDeathCurves[randIndex];
        StartCoroutine(PlayCurves(ghostBreak));
    }

    /// <summary>
    /// Samples the three curves 300 times over t in [0, 1) and offsets the position over two
    /// seconds; lerping only to sampleCount - 1 keeps the rounded index in range.
    /// </summary>
    IEnumerator PlayCurves(DeathCurves curves)
    {
        Vector3 initialPosition = transform.position;
        List<Vector3> playDeathList = new List<Vector3>();
        int sampleCount = 300;
        for (int sample = 0; sample < sampleCount; sample++)
        {
            float posInGhostCurve = sample / (float) sampleCount;
            float posX = curves.posX.Evaluate(posInGhostCurve);
            float posY = curves.posY.Evaluate(posInGhostCurve);
            float posZ = curves.posZ.Evaluate(posInGhostCurve);

            playDeathList.Add(new Vector3(posX, posY, posZ));
        }

        float duration = 2;
        float time = 0;
        while (time < duration)
        {
            float progress = time / duration;
            float val = Mathf.Lerp(0, sampleCount - 1, progress);
            int index = Mathf.RoundToInt(val);

            Vector3 positionToTake = playDeathList[index];
            transform.position = initialPosition + positionToTake;
            time += Time.deltaTime;
            yield return null;
        }

        yield break;
    }

    public void SetCollisionBetweenCharacterAndRide(bool v)
    {
    }
}
