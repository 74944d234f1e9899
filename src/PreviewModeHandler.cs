/*
 * Runs a shop preview that cycles a set of pre-placed player rigs through the characters and rides
 * of a purchase pack. LoadPackData turns the pack's rewards into identifier lists, and expands the
 * all-characters and all-rides rewards into shuffled batches. Show then requests those assets
 * through ResourceLoader, and the load callbacks fill the character and ride pools. Update waits
 * for both pools and a spawn timer, then LoadNextPreviewPlayer dresses the next rig from the pools
 * and places it at a spawn point, moving to the next batch when batched pools run dry. Hide
 * reverses Show, restoring cameras, time scale and the menu player and unloading every pooled
 * asset.
 */
using System.Collections.Generic;
using System;
using ExtensionMethods;
using UnityEngine;

/// <summary>
/// Shows a preview of the characters and rides in a shop pack.
/// </summary>
public class PreviewModeHandler : SingleSceneSingleton<PreviewModeHandler>
{
    [Header("General settings")]
    [SerializeField]
    private Player menuPlayer;
    [SerializeField]
    private List<PreviewPlayerObject> previewPlayerInstances = new List<PreviewPlayerObject>();
    [SerializeField]
    private Player PlayerPrefab;
    [SerializeField]
    private float secondsUntilNextSpawn = 4;
    [SerializeField]
    private float cameraSpeed = 1;

    [Header("Camera settings")]
    [SerializeField]
    private GameObject mainCameraContainer;
    [SerializeField]
    private UnityEngine.Camera originalCamera;
    [SerializeField]
    private UnityEngine.Camera previewCamera;
    [SerializeField]
    private Transform cameraRotationPivot;
    [SerializeField]
    private Transform CenterPoint;

    [Header("Character Spawnpoints")]
    [SerializeField]
    private Transform beginPoint;
    [SerializeField]
    private Transform firstSpawnPoint;

    [Header("Ramp mode settings")]
    [SerializeField]
    private bool isInRampMode = false;
    [SerializeField]
    private List<GameObject> rampmodeCollectionObjects = new List<GameObject>();
    [SerializeField]
    private UnityEngine.Camera rampCamera;
    [SerializeField]
    private float rampTiming = 2.5f;
    [SerializeField]
    private Transform spawnpointForRampMode;
    [SerializeField]
    private Transform secondSpawnpointForRampMode;
    /// <summary>
    /// How many characters or rides make up one batch when a pack grants all of them, so only one
    /// batch of assets is loaded at a time.
    /// </summary>
    [SerializeField]
    private int numberOfItemsInABatch = 10;
    /// <summary>
    /// Time scale applied while in ramp mode; the previous value is kept in oldTimeScale and
    /// restored on Hide.
    /// </summary>
    [SerializeField]
    private float newTimeScale = 0.75f;

    /// <summary>
    /// Index of the rig used last; it is incremented before use, so with three rigs the order after
    /// Show is 1, 2, 0, 1.
    /// </summary>
    private int selectedPreviewPlayerIndex;
    /// <summary>
    /// Starts at -1 so that the first increment in InitializeNextCharacterAndRideIfPresent selects
    /// element 0.
    /// </summary>
    private int selectedCharacterIndex = -1;
    private int selectedRideIndex = -1;
    private int diamondsInPack;
    /// <summary>
    /// Indexes into allRidesBatches and allCharacterBatches of the batch whose identifiers
    /// currently sit in ridesInPack and charactersInPack.
    /// </summary>
    private int currentRideBatchIndex = 0;
    private int currentCharacterBatchIndex = 0;

    /// <summary>
    /// Per-reload counters: ReloadPool resets them and counts the requests it issues, and the load
    /// callbacks count arrivals, setting the matching hasLoaded flag when the two are equal.
    /// </summary>
    private int characterLoadRequests;
    private int charactersLoaded;
    private int rideLoadRequests;
    private int ridesLoaded;
    /// <summary>
    /// Seconds since the last spawn, compared against the spawn timer in Update.
    /// </summary>
    private float currentTransitionCooldown;
    private float cameraAngle;
    private float oldTimeScale;

    /// <summary>
    /// Set once the spawn timer has passed; it stays set until both pools are ready, so a spawn
    /// held up by loading happens as soon as loading ends.
    /// </summary>
    private bool canLoadNextPreviewPlayer;
    private bool hasLoadedCharacter = false;
    private bool hasLoadedRide = false;

    private bool isInLoadingDelay = false;

    /// <summary>
    /// Identifiers requested into the pools; in batch mode they hold only the current batch, and
    /// UnloadPool uses them to release the same resource paths.
    /// </summary>
    private List<string> ridesInPack = new List<string>();
    private List<string> charactersInPack = new List<string>();
    /// <summary>
    /// Loaded assets the rigs are dressed from; outside batch mode they are cycled through, in
    /// batch mode one item of each is consumed per spawn.
    /// </summary>
    private List<GameObject> ridePool = new List<GameObject>();
    private List<CharacterScriptable> characterPool = new List<CharacterScriptable>();
    /// <summary>
    /// The full priority-ordered, shuffled lists split into batches; a non-empty list switches the
    /// handler into batch mode, see HasAnyBatchesLoaded.
    /// </summary>
    private List<List<DataCharacter>> allCharacterBatches = new List<List<DataCharacter>>();
    private List<List<DataRide>> allRidesBatches = new List<List<DataRide>>();
    private Quaternion originalRotationOfCameraRotationPivot = Quaternion.identity;
    private PreviewPlayerObject nextPlayerObject;
    /// <summary>
    /// Spawn point used last, which lets ramp mode alternate between its two spawn points.
    /// </summary>
    private Transform lastSpawnPoint;

    /// <summary>
    /// Stores the original rotation of the camera pivot
    /// </summary>
    private void Start()
    {
        // Because Awake deactivates the object, Start first runs after Show activates it and
        // before LateUpdate has turned the pivot, so this is the resting rotation that Hide puts
        // back.
        this.originalRotationOfCameraRotationPivot = this.cameraRotationPivot.rotation;
    }

    /// <summary>
    /// Shortcut to the shared data sheet held by GameController.
    /// </summary>
    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    /// <summary>
    /// Shortcut to the shared player data held by GameController.
    /// </summary>
    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }
    /// <summary>
    /// Is the shop showing the preview screen?
    /// </summary>
    public static bool IsShowingPreviewScreen { get; private set; }

    /// <summary>
    /// In awake, hide the Preview screen and set the instance of PreviewModeHandler
    /// </summary>
    protected override void Awake()
    {
        this.SetInstance(this);
        // Deactivating here keeps Update and LateUpdate from running until Show activates the
        // object.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables the Preview Handler
    /// </summary>
    /// <param name="rampMode"></param>
    public void Show(bool rampMode = false)
    {
        // Resets selection and batch state from any earlier session before the pools are reloaded;
        // the pack lists must already be filled by LoadPackData, since InitializePreviewPlayers
        // reads them through ReloadPool.
        this.isInRampMode = rampMode;
        this.selectedCharacterIndex = -1;
        this.selectedRideIndex = -1;
        this.selectedPreviewPlayerIndex = 0;
        this.currentRideBatchIndex = 0;
        this.currentCharacterBatchIndex = 0;
        this.hasLoadedCharacter = false;
        this.hasLoadedRide = false;
        this.isInLoadingDelay = false;

        this.InitializePreviewPlayers();
        // The ramp camera is switched off first and enabled again only for ramp mode, so it is not
        // left on during the stage preview.
        this.rampCamera.enabled = false;
        if (this.isInRampMode)
        {
            for (int i = 0; i < this.rampmodeCollectionObjects.Count; i++)
            {
                this.rampmodeCollectionObjects[i].SetActive(true);
            }

            // In ramp mode the main camera container is turned off and the ramp camera renders
            // instead while time is slowed; the old scale is saved before the new one is applied
            // so Hide can restore it.
            this.mainCameraContainer.SetActive(false);
            this.rampCamera.enabled = true;
            this.oldTimeScale = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = this.newTimeScale;
        }
        else
        {
            // Outside ramp mode the level's main camera blends over to the preview camera with a
            // smooth fade.
            SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(this.previewCamera, 0, MainCamera.Blender.FadeCurve.Smooth);
        }
        this.gameObject.SetActive(true); PackHighlightEffect.SetHighlightEffect(false);
        // Update checks this static flag, so spawning begins only now, after all setup is done.
        IsShowingPreviewScreen = true;
    }

    /// <summary>
    /// Disables the Preview Handler
    /// </summary>
    public void Hide()
    {
        // Clears the pack's diamond count and returns the camera pivot to the rotation stored in
        // Start before the rigs and assets are released.
        this.diamondsInPack = 0;
        this.menuPlayer.ResetPlayerReference();

        this.cameraAngle = 0;

        this.cameraRotationPivot.rotation = this.originalRotationOfCameraRotationPivot;

        this.CleanupPreviewPlayers();

        // isInRampMode still holds the value Show set, so this undoes exactly the ramp setup made
        // there, including the saved time scale.
        if (this.isInRampMode)
        {
            for (int i = 0; i < this.rampmodeCollectionObjects.Count; i++)
            {
                this.rampmodeCollectionObjects[i].SetActive(false);
            }

            this.mainCameraContainer.SetActive(true);
            this.rampCamera.enabled = false;
            UnityEngine.Time.timeScale = this.oldTimeScale;
        }
        this.gameObject.SetActive(false);
        PackHighlightEffect.SetHighlightEffect(true);
        IsShowingPreviewScreen = false;
    }

    /// <summary>
    /// Loads the pool and creates the preview players
    /// </summary>
    private void InitializePreviewPlayers()
    {
        // Load requests go out before the rigs are built; callbacks may arrive later, which Update
        // handles by waiting for both hasLoaded flags.
        this.ReloadPool();

        for (int i = 0; i < this.previewPlayerInstances.Count; i++)
        {
            PreviewPlayerObject previewPlayer = this.previewPlayerInstances[i];
            GameObject previewPlayerObj = previewPlayer.extraPreviewPlayerObj;

            if (previewPlayerObj == null)
            {
                continue;
            }

            previewPlayerObj.SetActive(true);

            // A fresh Player is instantiated under each rig on every Show, placed relative to the
            // rig because worldPositionStays is false; Hide later deactivates the rig.
            previewPlayer.playerObj = Instantiate<Player>(this.PlayerPrefab, previewPlayerObj.transform, false);
            
            Player player = previewPlayer.playerObj;
            if (player == null)
            {
                continue;
            }

            PhysicalPlayer physicalPlayer = player.PhysicalPlayer;
            if (physicalPlayer == null)
            {
                continue;
            }

            // Outside ramp mode the player is flagged as a menu player and its rigidbody is
            // kinematic, so physics does not move it; in ramp mode the rigidbody is simulated.
            physicalPlayer.IsMenuPlayer = !this.isInRampMode;

            Rigidbody rigidbody = physicalPlayer.Rigidbody;
            if( rigidbody != null )
            {
                rigidbody.isKinematic = !this.isInRampMode;
            }
        }

        this.menuPlayer.gameObject.SetActive(false);
        // Starting the cooldown at the full timer means the first Update already exceeds it, so
        // the first spawn happens as soon as both pools are loaded.
        this.currentTransitionCooldown = this.isInRampMode ? this.rampTiming : this.secondsUntilNextSpawn;
    }

    /// <summary>
    /// Changes the active character and ride
    /// </summary>
    /// <param name="isFirstCharacter">Boolean to indicate if character is the first in the list.</param>
    private void LoadNextPreviewPlayer(bool isFirstCharacter = false)
    {
        // Advances round-robin through the rigs, wrapping to 0 past the last one.
        this.selectedPreviewPlayerIndex++;

        if (this.selectedPreviewPlayerIndex >= this.previewPlayerInstances.Count)
        {
            this.selectedPreviewPlayerIndex = 0;
        }

        this.nextPlayerObject = this.previewPlayerInstances[this.selectedPreviewPlayerIndex];

        // The rig is dressed before being moved, so a rig whose rigidbody is null still gets its
        // new character and ride but stays where it is.
        this.InitializeNextCharacterAndRideIfPresent();

        Rigidbody rigidbody = this.nextPlayerObject.playerObj.PhysicalPlayer.Rigidbody;

        if (rigidbody == null)
        {
            return;
        }

        Transform positionToSpawn;

        if (this.isInRampMode)
        {
            // Ramp mode alternates spawn points: after the second ramp spawn point comes the
            // first, and after anything else, including no earlier spawn, comes the second.
            positionToSpawn = this.lastSpawnPoint == this.secondSpawnpointForRampMode ? this.spawnpointForRampMode :
                                                                                        this.secondSpawnpointForRampMode;
            // Zeroing velocity stops a reused rig from keeping the speed it had at the end of its
            // previous run.
            rigidbody.velocity = Vector3.zero;
            rigidbody.rotation = positionToSpawn.rotation;
        }
        else if (isFirstCharacter)
        {
            positionToSpawn = this.firstSpawnPoint;
        }
        else
        {
            positionToSpawn = this.beginPoint;
        }
        // Position is written through the rigidbody, and the chosen point is remembered for the
        // next ramp alternation.
        rigidbody.position = positionToSpawn.position;
        this.lastSpawnPoint = positionToSpawn;
    }

    /// <summary>
    /// Dresses nextPlayerObject with the next character and ride from the pools, falling back to
    /// the player's own selections when a pool is empty or yields null. Outside batch mode the
    /// index cycles, so a pool of three gives 0, 1, 2, 0; in batch mode index 0 is taken and
    /// removed each time, using the pool up like a queue.
    /// </summary>
    private void InitializeNextCharacterAndRideIfPresent()
    {
        bool characterLoaded = false;

        if (this.characterPool.Count > 0)
        {
            this.selectedCharacterIndex++;
            if (this.HasAnyBatchesLoaded())
            {
                this.selectedCharacterIndex = 0;
            }
            if (!this.characterPool.IsInRange(this.selectedCharacterIndex))
            {
                this.selectedCharacterIndex = 0;
            }
            CharacterScriptable characterData = this.characterPool[this.selectedCharacterIndex];
            if (this.HasAnyBatchesLoaded())
            {
                // Removing the used item is what lets both pools reach zero and trigger
                // LoadNextBatch below.
                this.characterPool.RemoveAt(this.selectedCharacterIndex);
            }
            // A null entry from a failed cast in OnCharacterLoaded leaves characterLoaded false,
            // so the player's own character is used instead.
            if (this.nextPlayerObject != null && characterData != null)
            {
                this.nextPlayerObject.playerObj.InitializeCharacter(characterData);
                characterLoaded = true;
            }
        }

        bool rideLoaded = false;

        if (this.ridePool.Count > 0)
        {
            this.selectedRideIndex++;
            if (this.HasAnyBatchesLoaded())
            {
                this.selectedRideIndex = 0;
            }
            if (!this.ridePool.IsInRange(this.selectedRideIndex))
            {
                this.selectedRideIndex = 0;
            }
            GameObject prefab = this.ridePool[this.selectedRideIndex];
            if (this.HasAnyBatchesLoaded())
            {
                this.ridePool.RemoveAt(this.selectedRideIndex);
            }
            if (this.nextPlayerObject != null && prefab != null)
            {
                this.nextPlayerObject.playerObj.Init(prefab, null);
                rideLoaded = true;
            }
        }
        // These fallbacks dress the rig by identifier and set the matching hasLoaded flag to true.
        if (!characterLoaded)
        {
            this.LoadPlayerCharacter();
        }

        if (!rideLoaded)
        {
            this.LoadPlayerRide();
        }
        // LoadNextBatch unloads the current batch and requests the next, which resets the
        // hasLoaded flags until the new assets arrive.
        if (this.HasAnyBatchesLoaded() && this.ridePool.Count == 0 && this.characterPool.Count == 0)
        {
            this.LoadNextBatch();
        }
    }
    /// <summary>
    /// Counts down the spawn cooldown and loads the next preview player once it has passed and the pool is loaded.
    /// </summary>
    private void Update()
    {
        // Nothing happens while the preview is hidden; the static flag is set by Show and cleared
        // by Hide.
        if (!IsShowingPreviewScreen)
        {
            return;
        }
        this.currentTransitionCooldown += UnityEngine.Time.deltaTime;

        // The timer is read every frame, so a change to isInRampMode or the serialized timings
        // applies at the next comparison.
        float spawnTimer = this.isInRampMode ? this.rampTiming : this.secondsUntilNextSpawn;

        if (this.currentTransitionCooldown > spawnTimer)
        {
            this.canLoadNextPreviewPlayer = true;
        }

        // A spawn needs the timer to have passed and both pools to be ready; the cooldown restarts
        // from 0 only when a spawn actually happens.
        if (this.canLoadNextPreviewPlayer && !this.isInLoadingDelay && this.hasLoadedCharacter && this.hasLoadedRide)
        {
            this.currentTransitionCooldown = 0;
            this.LoadNextPreviewPlayer();
            this.canLoadNextPreviewPlayer = false;
        }
    }

    /// <summary>
    /// Rotates the camera around the stage
    /// </summary>
    private void LateUpdate()
    {
        // The ramp view keeps its camera fixed, so there is no orbit.
        if (this.isInRampMode)
        {
            return;
        }

        // cameraAngle holds only this frame's step, not a running total; for example cameraSpeed 1
        // at 60 frames per second gives about 0.0167 degrees per frame, one degree per second.
        this.cameraAngle = this.cameraSpeed * UnityEngine.Time.deltaTime;
        // RotateAround turns the pivot about the vertical axis through CenterPoint, changing both
        // its position and its rotation.
        this.cameraRotationPivot.RotateAround(this.CenterPoint.position, Vector3.up, this.cameraAngle);
    }

    /// <summary>
    /// Loads the pack content
    /// </summary>
    /// <param name="pack"></param>
    public void LoadPackData(DataIAPPack pack)
    {
        // Pack contents are read from the data sheet by pack id; the identifier lists are cleared
        // first, while batches from an earlier pack are cleared by Hide through UnloadPool(true).
        List<SingleReward> rewards = this.DataSheet.IAPPacks.GetPackContents(pack.id);
        this.charactersInPack.Clear();
        this.ridesInPack.Clear();
        for (int i = 0; i < rewards.Count; i++)
        {
            SingleReward reward = rewards[i];
            string rewardType = reward.rewardType;
            switch (rewardType)
            {
                case "character":
                    // The all-characters reward is expanded into batches and the current batch's
                    // identifiers are added to charactersInPack, next to any single characters
                    // listed in the same pack.
                    if (reward.rewardValue == "CH_ALL")
                    {
                        this.LoadAllCharactersAndPrepareBatchCollection();
                    }
                    else
                    {
                        this.charactersInPack.Add(reward.rewardValue);
                    }
                    break;
                case "ride":
                    if (reward.rewardValue == "RI_ALL")
                    {
                        this.LoadAllRidesAndPrepareBatchCollection();
                    }
                    else
                    {
                        this.ridesInPack.Add(reward.rewardValue);
                    }
                    break;
                case "diamond":
                    // The diamond value must be an integer string or Int32.Parse throws; a later
                    // diamond reward overwrites an earlier one.
                    this.diamondsInPack = Int32.Parse(reward.rewardValue);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Orders every available character with those granted by the priority packs first, shuffles
    /// within each group, splits the result into batches and queues the current batch's
    /// identifiers.
    /// </summary>
    private void LoadAllCharactersAndPrepareBatchCollection()
    {
        // Get data from character sheet
        List<DataCharacter> allCharacters = new List<DataCharacter>();
        allCharacters.AddRange(this.DataSheet.Characters.AvailableCharacters);
        // --- Get priority data --
        string priorityStringValue = this.DataSheet.Settings.Get("all_pack_preview_id_priority");
        // The setting is a comma-separated list of pack ids; each entry must parse as an integer,
        // or Int32.Parse throws.
        string[] priorityValues = priorityStringValue.Split(',');
        priorityValues.Manipulate((string i) => {
            return i.Trim();
        });
        List<string> packRewards = new List<string>();

        foreach (string priorityValue in priorityValues)
        {
            int id = Int32.Parse(priorityValue);
            string rewardKey = this.DataSheet.IAPPacks.GetById(id).packRewardKey;
            // Get ids from the priority
            packRewards.AddRange(this.DataSheet.Rewards.GetItemsInRewardKey(rewardKey));
        }

        List<DataCharacter> charactersInPriority = new List<DataCharacter>();
        List<DataCharacter> charactersNotInPriority = new List<DataCharacter>();

        foreach (DataCharacter character in allCharacters)
        {
            // Characters granted by any priority pack go to the front group; all others go to the
            // back group.
            if (packRewards.Contains(character.identifier))
            {
                charactersInPriority.Add(character);
            }
            else
            {
                charactersNotInPriority.Add(character);
            }
        }

        System.Random rnd = new System.Random();
        // One random key is drawn per character before sorting, so the comparison gives the same
        // answer each time List.Sort asks about a pair, which a fresh random number per comparison
        // would not.
        Dictionary<DataCharacter, int> randomKeys = new Dictionary<DataCharacter, int>();
        foreach (DataCharacter character in allCharacters)
        {
            randomKeys[character] = rnd.Next();
        }

        // Pairs of the same sex are ordered by a random key drawn once per character. The sex
        // order is ascending or descending depending on the player's
        // selected sex.
        if (this.PlayerData.CharacterSkinSelections.GetSelectedSex() == Sex.Male)
        {
            // Male selection puts the groups in ascending order of the Sex value; the other branch
            // uses descending order.
            charactersInPriority.Sort((x, y) => x.sex == y.sex ? randomKeys[x].CompareTo(randomKeys[y]) : x.sex.CompareTo(y.sex));
            charactersNotInPriority.Sort((x, y) => x.sex == y.sex ? randomKeys[x].CompareTo(randomKeys[y]) : x.sex.CompareTo(y.sex));
        }
        else
        {
            charactersInPriority.Sort((x, y) => x.sex == y.sex ? randomKeys[x].CompareTo(randomKeys[y]) : y.sex.CompareTo(x.sex));
            charactersNotInPriority.Sort((x, y) => x.sex == y.sex ? randomKeys[x].CompareTo(randomKeys[y]) : y.sex.CompareTo(x.sex));
        }

        // Appending keeps every priority character ahead of every other character, whatever their
        // sex.
        charactersInPriority.AddRange(charactersNotInPriority);
        // Chunk them in pieces so that we only load like 10 at a time.
        this.allCharacterBatches = charactersInPriority.ChunkBy(this.numberOfItemsInABatch);

        // Get the identifiers of the first character batch and put them back in the list;
        List<DataCharacter> firstBatch = this.allCharacterBatches[this.currentCharacterBatchIndex];
        // currentCharacterBatchIndex is 0 after Show, so this is normally the first batch; later
        // batches are swapped in by LoadNextBatch.
        for (int i = 0; i < firstBatch.Count; i++)
        {
            this.charactersInPack.Add(firstBatch[i].identifier);
        }
    }

    /// <summary>
    /// Same ordering as for characters without the sex step: rides from priority packs first, each
    /// group shuffled by keys drawn once per ride, then split into batches.
    /// </summary>
    private void LoadAllRidesAndPrepareBatchCollection()
    {
        List<DataRide> allRides = this.DataSheet.Rides.AvailableRides;
        // --- Get priority data --
        string priorityStringValue = this.DataSheet.Settings.Get("all_pack_preview_id_priority");
        string[] priorityValues = priorityStringValue.Split(',');
        priorityValues.Manipulate((string i) => {
            return i.Trim();
        });
        List<string> packRewards = new List<string>();

        foreach (string priorityValue in priorityValues)
        {
            int id = Int32.Parse(priorityValue);
            string rewardKey = this.DataSheet.IAPPacks.GetById(id).packRewardKey;
            // Get ids from the priority
            packRewards.AddRange(this.DataSheet.Rewards.GetItemsInRewardKey(rewardKey));
        }

        List<DataRide> ridesInPriority = new List<DataRide>();
        List<DataRide> ridesNotInPriority = new List<DataRide>();

        foreach (DataRide ride in allRides)
        {
            if (packRewards.Contains(ride.identifier))
            {
                ridesInPriority.Add(ride);
            }
            else
            {
                ridesNotInPriority.Add(ride);
            }
        }

        System.Random rnd = new System.Random();
        Dictionary<DataRide, int> randomKeys = new Dictionary<DataRide, int>();
        foreach (DataRide ride in allRides)
        {
            randomKeys[ride] = rnd.Next();
        }
        // Rides have no sex, so only a random key orders them within each group.
        ridesInPriority.Sort((x, y) => randomKeys[x].CompareTo(randomKeys[y]));
        ridesNotInPriority.Sort((x, y) => randomKeys[x].CompareTo(randomKeys[y]));

        // Appending keeps every priority ride ahead of all others.
        ridesInPriority.AddRange(ridesNotInPriority);
        // Chunk them in pieces so that we only load like 10 at a time.
        this.allRidesBatches = ridesInPriority.ChunkBy(this.numberOfItemsInABatch);

        // Get the identifiers of the first ride batch and put them back in the list;
        List<DataRide> firstBatch = this.allRidesBatches[this.currentRideBatchIndex];
        for (int i = 0; i < firstBatch.Count; i++)
        {
            this.ridesInPack.Add(firstBatch[i].identifier);
        }
    }

    /// <summary>
    /// Moves each batched kind on to its next batch, wrapping to the first after the last, and
    /// requests the new assets; with three character batches the index goes 0, 1, 2, 0.
    /// </summary>
    private void LoadNextBatch()
    {
        if (!this.HasAnyBatchesLoaded())
        {
            return;
        }
        // Releasing the current identifiers must come first, since UnloadPool builds its resource
        // paths from the very lists refilled below.
        this.UnloadPool(false);
        // A kind with no batches keeps the empty list UnloadPool left, so ReloadPool loads the
        // player's own selection for it.
        if (this.allCharacterBatches.Count > 0)
        {
            this.currentCharacterBatchIndex++;
            if (!this.allCharacterBatches.IsInRange(this.currentCharacterBatchIndex))
            {
                this.currentCharacterBatchIndex = 0;
            }

            this.charactersInPack.Clear();
            List<DataCharacter> currentCharacterBatch = this.allCharacterBatches[this.currentCharacterBatchIndex];
            for (int i = 0; i < currentCharacterBatch.Count; i++)
            {
                this.charactersInPack.Add(currentCharacterBatch[i].identifier);
            }
            // Reset to -1 so the new pool starts from its first item.
            this.selectedCharacterIndex = -1;
        }

        if (this.allRidesBatches.Count > 0)
        {
            this.currentRideBatchIndex++;
            if (!this.allRidesBatches.IsInRange(this.currentRideBatchIndex))
            {
                this.currentRideBatchIndex = 0;
            }

            this.ridesInPack.Clear();
            List<DataRide> currentRideBatch = this.allRidesBatches[this.currentRideBatchIndex];
            for (int i = 0; i < currentRideBatch.Count; i++)
            {
                this.ridesInPack.Add(currentRideBatch[i].identifier);
            }
            this.selectedRideIndex = -1;
        }
        this.ReloadPool();
    }
    /// <summary>
    /// Unloads pool objects and clears pool lists
    /// </summary>
    private void UnloadPool(bool clearBatches = false)
    {
        // Each identifier in a pack list gets an unload call on the same path format ReloadPool
        // loads from, including ones skipped there for having a fixed ride or character.
        for (int i = 0; i < this.charactersInPack.Count; i++)
        {
            string identifier = this.charactersInPack[i];
            ResourceLoader.Instance.Unload("Player/Characters/" + identifier, false);
        }

        for (int i = 0; i < this.ridesInPack.Count; i++)
        {
            string identifier = this.ridesInPack[i];
            ResourceLoader.Instance.Unload("Player/Rides/" + identifier, false);
        }
        this.ridePool.Clear();
        this.characterPool.Clear();

        this.charactersInPack.Clear();
        this.ridesInPack.Clear();

        // Only Hide passes true; LoadNextBatch keeps the batches so it can step through them.
        if (clearBatches) {
            this.allCharacterBatches.Clear();
            this.allRidesBatches.Clear();
        }
    }

    /// <summary>
    /// Loads all characters and rides in the IAP pack and handles when the objects have been loaded.
    /// </summary>
    private void ReloadPool()
    {
        // A kind with an empty list counts as ready at once, so Update does not wait for the
        // single fallback load requested below for it.
        this.hasLoadedRide = this.ridesInPack.Count == 0;
        this.hasLoadedCharacter = this.charactersInPack.Count == 0;
        this.characterLoadRequests = 0;
        this.charactersLoaded = 0;
        this.rideLoadRequests = 0;
        this.ridesLoaded = 0;

        if (this.charactersInPack.Count == 0)
        {
            // With no pack characters, the player's selected skin is loaded, or the configured
            // fallback character when the selected one has a fixed ride.
            DataCharacter currentCharacter = this.DataSheet.Characters.GetCharacterByIdentifier(this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier);
            bool shouldUseFallback = false;

            if (currentCharacter != null)
            {
                shouldUseFallback = !string.IsNullOrEmpty(currentCharacter.fixedRide);
            }
            this.characterLoadRequests++;

            if (shouldUseFallback)
            {
                string fallbackIdentifier = this.DataSheet.Settings.Get("fallback_character_identifier");
                ResourceLoader.Instance.Load("Player/Characters/" + fallbackIdentifier, this.OnCharacterLoaded);
            }
            else
            {
                ResourceLoader.Instance.Load("Player/Characters/" + this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier, this.OnCharacterLoaded);
            }
        }
        else
        {
            for (int i = 0; i < this.charactersInPack.Count; i++)
            {
                string identifier = this.charactersInPack[i];
                DataCharacter charData = this.DataSheet.Characters.GetCharacterByIdentifier(identifier);

                // Characters tied to a fixed ride, and identifiers missing from the data sheet,
                // are not requested.
                if (charData != null && string.IsNullOrEmpty(charData.fixedRide))
                {
                    this.characterLoadRequests++;
                    ResourceLoader.Instance.Load("Player/Characters/" + identifier, this.OnCharacterLoaded);
                }
            }
            // With no requests no callback will arrive, so the flag is set here to keep Update
            // from waiting indefinitely.
            if (this.characterLoadRequests == 0)
            {
                this.hasLoadedCharacter = true;
            }
        }

        if (this.ridesInPack.Count == 0)
        {
            // Mirrors the character case: the selected ride is used, or the fallback ride when it
            // has a fixed character.
            DataRide currentRide = this.DataSheet.Rides.GetRideByIdentifier(this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
            bool shouldUseFallback = false;

            if (currentRide != null)
            {
                shouldUseFallback = !string.IsNullOrEmpty(currentRide.fixedCharacter);
            }
            this.rideLoadRequests++;

            if (shouldUseFallback)
            {
                string fallbackIdentifier = this.DataSheet.Settings.Get("fallback_ride_identifier");
                ResourceLoader.Instance.Load("Player/Rides/" + fallbackIdentifier, this.OnRideLoaded);
            }
            else
            {
                ResourceLoader.Instance.Load("Player/Rides/" + this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier, this.OnRideLoaded);
            }
        }
        else
        {
            for (int i = 0; i < this.ridesInPack.Count; i++)
            {
                string identifier = this.ridesInPack[i];
                DataRide rideData = this.DataSheet.Rides.GetRideByIdentifier(identifier);

                // Rides tied to a fixed character, and unknown identifiers, are skipped.
                if (rideData != null && string.IsNullOrEmpty(rideData.fixedCharacter))
                {
                    this.rideLoadRequests++;
                    ResourceLoader.Instance.Load("Player/Rides/" + identifier, this.OnRideLoaded);
                }
            }
            if (this.rideLoadRequests == 0)
            {
                this.hasLoadedRide = true;
            }
        }
    }

    /// <summary>
    /// A character has been loaded from the resources
    /// </summary>
    /// <param name="charData"></param>
    private void OnCharacterLoaded(UnityEngine.Object charData)
    {
        // The asset is added even when the cast yields null, and consumers check for null before
        // use; the flag turns true only when arrivals equal the requests counted in the current
        // ReloadPool.
        this.charactersLoaded++;
        this.characterPool.Add(charData as CharacterScriptable);
        if (this.characterLoadRequests == this.charactersLoaded)
        {
            this.hasLoadedCharacter = true;
        }
    }

    /// <summary>
    /// A ride have been loaded from the resources
    /// </summary>
    /// <param name="prefab"></param>
    private void OnRideLoaded(UnityEngine.Object prefab)
    {
        // As for characters, a non-GameObject result adds null, and the flag is set once every
        // requested ride has arrived.
        this.ridesLoaded++;
        this.ridePool.Add(prefab as GameObject);
        if (this.rideLoadRequests == this.ridesLoaded)
        {
            this.hasLoadedRide = true;
        }
    }

    /// <summary>
    /// Removes all created characters and rides from the scene.
    /// </summary>
    private void CleanupPreviewPlayers()
    {
        // Each rig with an extraPreviewPlayerObj has its player cleared of the preview flag,
        // cleaned up and hidden.
        for (int i = 0; i < this.previewPlayerInstances.Count; i++)
        {
            PreviewPlayerObject previewPlayer = this.previewPlayerInstances[i];

            if (previewPlayer == null || previewPlayer.extraPreviewPlayerObj == null)
            {
                continue;
            }

            previewPlayer.playerObj.PhysicalPlayer.IsPreviewPlayer = false;
            previewPlayer.playerObj.Cleanup();
            previewPlayer.extraPreviewPlayerObj.SetActive(false);
        }

        this.menuPlayer.gameObject.SetActive(true);

        // The main camera blends back to the original camera, and every pooled asset and batch is
        // released so the next pack starts from scratch.
        SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(this.originalCamera, 0, MainCamera.Blender.FadeCurve.Smooth);
        this.UnloadPool(true);
    }

    /// <summary>
    /// Loads the main character
    /// </summary>
    private void LoadPlayerCharacter()
    {
        // Dresses the next rig with the player's selected character by identifier, leaving the
        // ride identifier null; the flag is set at once because no callback is involved.
        this.nextPlayerObject.playerObj.InitByIds(characterIdentifier: this.PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier,
                                                  rideIdentifier: null);
        this.hasLoadedCharacter = true;
    }

    /// <summary>
    /// Loads the main ride
    /// </summary>
    private void LoadPlayerRide()
    {
        // Counterpart for the ride, with the character identifier left null.
        this.nextPlayerObject.playerObj.InitByIds(characterIdentifier: null,
                                                  rideIdentifier: this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier);
        this.hasLoadedRide = true;
    }

    /// <summary>
    /// True when either kind was expanded from an all-items reward; in that case items from both
    /// pools are consumed per spawn.
    /// </summary>
    private bool HasAnyBatchesLoaded()
    {
        return this.allCharacterBatches.Count > 0 ||
               this.allRidesBatches.Count > 0;
    }

    public int GetNumberOfRidesInPack()
    {
        // In batch mode ridesInPack holds only one batch, so the count of all available rides is
        // reported instead; characters below follow the same rule.
        return this.allRidesBatches.Count > 0 ? this.DataSheet.Rides.AvailableRides.Count : this.ridesInPack.Count;
    }

    public int GetNumberOfCharactersInPack()
    {
        return this.allCharacterBatches.Count > 0 ? this.DataSheet.Characters.AvailableCharacters.Count : this.charactersInPack.Count;
    }

    public int GetNumberOfDiamondsInPack()
    {
        return this.diamondsInPack;
    }

    /// <summary>
    /// The wrapper for a preview player
    /// </summary>
    [Serializable]
    public class PreviewPlayerObject
    {
        /// <summary>
        /// The rig object under which a Player is instantiated on Show; playerObj holds that
        /// instance.
        /// </summary>
        public GameObject extraPreviewPlayerObj;
        public Player playerObj;
        public int currentSpawnIndex = 1;
    }
}
