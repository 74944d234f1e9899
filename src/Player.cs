/*
 * Builds the player from a character asset and a ride prefab, each loaded asynchronously by
 * identifier, and falls back to identifiers from the settings sheet when a load returns nothing.
 * Character and ride may arrive in either order: each arrival re-runs InternalInit, which links IK
 * and the player back-reference once both instances exist, then recomputes the menu field of view
 * and turns off collision between the character and ride layers. Update eases the menu camera's
 * field of view toward that target every frame. PlayerAchievement and PlayerAchievementModel hold
 * per-achievement progress and race counters, with a merge that keeps the higher value of each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A static PlayerReference lets other code reach the current player; the IPlayer members hand out
/// the container, rigidbody, spring dynamics and menu flag.
/// </summary>
public class Player : MonoBehaviour, IPlayer
{
	public Transform characterContainer;
	public Transform rideContainer;
	public PhysicalPlayer PhysicalPlayer;
	public SpringDynamics SpringDynamics;
	public RideBounce RideBounce;
	public Camera MenuCamera;

	[SerializeField] private Camera mainCamera;
	public bool PreviewCameraBehaviour = false;

	#region FOV
	public const float MAXIMUM_CAMERA_FOV = 35.2f;
	public const float DEFAULT_CAMERA_FOV = 27.3f;
	public const float SIZE_TO_FOV_MULTIPLIER = 10f;

	/// <summary>
	/// Written by RecalculateFOV or ResetFOV and approached gradually by UpdateTargetFOV, so
	/// changing it never makes the camera jump.
	/// </summary>
	private float targetFOV = DEFAULT_CAMERA_FOV;
	#endregion FOV

	[HideInInspector]
	public Character CharInstance;
	[HideInInspector]
	public Ride RideInstance;

	[HideInInspector]
	public bool IsMenuPlayer;

	private ParsedDataSheet DataSheet
	{
		get { return GameController.DataSheet; }
	}

	/// <summary>
	/// Assigned in Awake and again by ResetPlayerReference, so when several players exist,
	/// whichever assigned last is the one returned.
	/// </summary>
	public static Player PlayerReference { get; private set; }

	public bool IsFullyInitialized
	{
		get { return CharInstance != null && RideInstance != null; }
	}

	public bool IsInvincible
	{
		get
		{
			return CharInstance != null
				&& CharInstance.IsInvincible;
		}
	}

	Transform IPlayer.characterContainer
	{
		get { return characterContainer; }
	}

	Rigidbody IPlayer.Rigidbody
	{
		get { return PhysicalPlayer.Rigidbody; }
	}

	SpringDynamics IPlayer.SpringDynamics
	{
		get { return SpringDynamics; }
	}

	bool IPlayer.IsMenuPlayer
	{
		get { return IsMenuPlayer; }
	}

	private void Awake()
	{
		PlayerReference = this;
	}

	private void Start()
	{
		var scene = SceneManager.GetActiveScene();

		// Decided in Start, which runs after Awake; RecalculateFOV and the camera choice in
		// InternalInit both read this flag.
		if ((scene.name == "MainMenu") || (scene.name == "LaunchScene")) {
			IsMenuPlayer = true;
		}
	}

	public void ResetPlayerReference()
	{
		PlayerReference = this;
	}

	public void InitByIds(string characterIdentifier, string rideIdentifier)
	{
		InternalInitByIds(characterIdentifier, rideIdentifier);
	}

	/// <summary>
	/// An empty identifier skips that load and leaves the current instance in place, which lets a
	/// caller swap only the character or only the ride.
	/// </summary>
	private void InternalInitByIds(string characterIdentifier, string rideIdentifier)
	{
		if (!string.IsNullOrEmpty(characterIdentifier)) {
			ResourceLoader.Instance.Load(
				$"Player/Characters/{characterIdentifier}",
				OnCharacterLoaded);
		}

		if (!string.IsNullOrEmpty(rideIdentifier)) {
			ResourceLoader.Instance.Load(
				$"Player/Rides/{rideIdentifier}",
				loadedObj => OnRideLoaded(loadedObj, rideIdentifier));
		}
	}

	private void LoadFallbackCharacter()
	{
		string fallbackId = DataSheet.Settings.Get("fallback_character_identifier");
		// The result goes straight to initialisation with no null check, so a missing fallback
		// does not start another fallback load.
		ResourceLoader.Instance.Load($"Player/Characters/{fallbackId}",
			obj => InitializeCharacter(obj as CharacterScriptable));
	}

	private void LoadFallbackRide()
	{
		string fallbackId = DataSheet.Settings.Get("fallback_ride_identifier");
		ResourceLoader.Instance.Load($"Player/Rides/{fallbackId}",
			obj => Init(obj as GameObject, fallbackId));
	}

	/// <summary>
	/// Invincibility, the shield visual and the shield collider are switched together so that they
	/// stay in step.
	/// </summary>
	public void SetShieldEnabled(bool enabled)
	{
		if (CharInstance != null) {
			CharInstance.IsInvincible = enabled;
			if (CharInstance.ShieldObject != null) CharInstance.ShieldObject.SetActive(enabled);
		}

		if (PhysicalPlayer != null
			&& PhysicalPlayer.ShieldCollider != null) {
			PhysicalPlayer.ShieldCollider.gameObject.SetActive(enabled);
		}
	}

	private void OnCharacterLoaded(UnityEngine.Object charData)
	{
		if (charData == null) {
			LoadFallbackCharacter();
			return;
		}

		InitializeCharacter(charData as CharacterScriptable);
	}

	private void OnRideLoaded(UnityEngine.Object ridePrefab, string rideIdentifier = null)
	{
		if (ridePrefab == null) {
			LoadFallbackRide();
			return;
		}

		Init(ridePrefab as GameObject, rideIdentifier);
	}

	public void InitializeCharacter(CharacterScriptable characterData)
	{
		if (characterData != null) {
			// When the prefab is unchanged, the existing instance is kept and only re-initialised
			// with the new data.
			if (CharInstance != null && CharInstance.CharData.Prefab != characterData.Prefab) {
				Destroy(CharInstance.gameObject);
				CharInstance = null;
			}

			if (CharInstance == null) {
				var go = UnityEngine.Object.Instantiate(characterData.Prefab, Vector3.zero, Quaternion.identity);

				CharInstance = go.GetComponent<Character>();
			}

			CharInstance.Init(characterData);

			// Passing false keeps the local coordinates, and since the instance was created at the
			// origin, it ends up at the container's origin.
			CharInstance.transform.SetParent(characterContainer.transform, false);
			PhysicalPlayer.Character = CharInstance;
		}

		// Passing a null prefab skips building a ride but still re-runs the linking, FOV and
		// collision steps against the current ride.
		Init(null, null);
	}

	public void Init(GameObject ridePrefab, string rideIdentifier = null)
	{
		InternalInit(ridePrefab, rideIdentifier);
	}

	private void InternalInit(GameObject ridePrefab, string rideIdentifier = null)
	{
		if (ridePrefab != null) {
			if (RideInstance != null) {
				Destroy(RideInstance.gameObject);
			}

			var go = UnityEngine.Object.Instantiate(ridePrefab, rideContainer.transform);
			RideInstance = go.GetComponent<Ride>();

			RideInstance.UpdateStats(rideIdentifier);

			PhysicalPlayer.Ride = RideInstance;

			if (RideBounce) RideBounce.enabled = RideInstance.IsBouncing;

			// The menu player cuts to MenuCamera with a blend time of 0, while in a race the
			// camera blends to the ride's follow camera over 2.
			if (!PreviewCameraBehaviour) {
				if (IsMenuPlayer)
					SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(MenuCamera,
						0f,
						MainCamera.Blender.FadeCurve.Smooth);
				else if (SingleSceneSingleton<LevelManager>.Instance.MainCamera
					&& RideInstance.FollowingCamera) {
					RideInstance.FollowingCamera.gameObject.SetActive(true);

					SingleSceneSingleton<LevelManager>.Instance.MainCamera.SetCamera(RideInstance.FollowingCamera,
						2f,
						MainCamera.Blender.FadeCurve.Linear);
				}
			}
		}

		// Whichever of the character or ride finishes loading second passes this check and
		// completes the IK and back-reference wiring.
		if (CharInstance != null && RideInstance != null) {
			CharInstance.RideIK = RideInstance.GetComponent<RideIKController>();
			CharInstance.Player = this;

			if (IsMenuPlayer) {
				RideInstance.FollowingCamera.gameObject.SetActive(false);
				CharInstance.FollowingCamera.gameObject.SetActive(false);
			}
			CharInstance.InitIK();
		}

		RecalculateFOV();
		// Runs on every init, so collision between the two layers is off again after any swap.
		SetCollisionBetweenCharacterAndRide(enabled: false);
	}

	public void SetCollisionBetweenCharacterAndRide(bool enabled)
	{
		// IgnoreLayerCollision changes the layer matrix for the whole physics scene, not just this
		// player, and ignores the pair when enabled is false.
		Physics.IgnoreLayerCollision(UphillRushHash.LAYER_RIDE,
			UphillRushHash.LAYER_CHARACTER,
			!enabled);
	}

	public void Cleanup()
	{
		SetCollisionBetweenCharacterAndRide(enabled: false);

		if (RideInstance != null
			&& RideInstance.gameObject != null)
		{
			Destroy(RideInstance.gameObject);
		}

		if (CharInstance != null
			&& CharInstance.gameObject != null)
		{
			Destroy(CharInstance.gameObject);
		}

		// Unity's overloaded equality treats a destroyed object as null, so this returns early
		// once the player itself has been destroyed.
		if (this == null) return;

		Destroy(gameObject);
	}

	private void Update()
	{
		UpdateTargetFOV();
	}

	private void RecalculateFOV()
	{
		// A size-based FOV is computed only for a menu player whose ride has an identifier; every
		// other case falls back to DEFAULT_CAMERA_FOV.
		if (!IsMenuPlayer)
		{
			ResetFOV();
			return;
		}

		if (PhysicalPlayer.Ride == null)
		{
			ResetFOV();
			return;
		}

		if (PhysicalPlayer.Ride.rideIdentifier == null)
		{
			ResetFOV();
			return;
		}

		DataRide ride = GameController.DataSheet.Rides.GetRideByIdentifier(PhysicalPlayer.Ride.rideIdentifier);

		// A sheet override takes priority and is used exactly as given, without the
		// MAXIMUM_CAMERA_FOV clamp.
		if (ride.IsCameraOverride)
		{
			targetFOV = ride.cameraFOVOverride;
			return;
		}

		var meshFilters = PhysicalPlayer.Ride.GetComponentsInChildren<MeshFilter>();
		var skinnedMeshFilters = PhysicalPlayer.Ride.GetComponentsInChildren<SkinnedMeshRenderer>();

		List<Bounds> bounds = new List<Bounds>(meshFilters.SelectSafe(i => i.mesh.bounds));
		bounds.AddRange(skinnedMeshFilters.SelectSafe(i => i.sharedMesh.bounds));

		if (PhysicalPlayer.Character != null)
		{
			meshFilters = PhysicalPlayer.Character.GetComponentsInChildren<MeshFilter>();
			skinnedMeshFilters = PhysicalPlayer.Character.GetComponentsInChildren<SkinnedMeshRenderer>();
		}

		bounds.AddRange(meshFilters.SelectSafe(i => i.mesh.bounds));
		bounds.AddRange(skinnedMeshFilters.SelectSafe(i => i.sharedMesh.bounds));

		// The first entry seeds the aggregate, so at least one mesh bound must be present.
		MinMaxVector3 aggregatedBounds = new MinMaxVector3(bounds[0]);
		for (int i = 1; i < bounds.Count; i++)
		{
			aggregatedBounds = MinMaxVector3.AssignHighestOffsets(aggregatedBounds, new MinMaxVector3(bounds[i]));
		}

		float maxBoundsDimensions = aggregatedBounds.MaximumSize();

		// A largest dimension of 2.5 gives 25, while 4 gives 40, which the next check clamps to
		// 35.2.
		targetFOV = (maxBoundsDimensions * SIZE_TO_FOV_MULTIPLIER);

		// don't want FOV increasing above a maximum
		if (targetFOV > MAXIMUM_CAMERA_FOV)
		{
			targetFOV = MAXIMUM_CAMERA_FOV;
		}
	}

	private void ResetFOV()
	{
		targetFOV = DEFAULT_CAMERA_FOV;
	}

	public void UpdateTargetFOV()
	{
		// Returns early for a player that has no menu camera.
		if (MenuCamera == null) return;

		float initialFOV = MenuCamera.fieldOfView;
		// Each frame closes the gap in proportion to deltaTime: current 27.3, target 35.2 and
		// deltaTime 0.02 give 27.3 + 7.9 × 0.02 = 27.458, so the steps shrink as the target gets
		// closer.
		float diff = (targetFOV - initialFOV);
		float valueThisFrame = diff * Time.deltaTime;

		//linear interpolation of the field of view:
		MenuCamera.fieldOfView = (initialFOV + valueThisFrame);
	}

	private void OnDisable()
	{
		if (!IsMenuPlayer) return;

		// Only a menu player puts the main camera back to the default FOV when it is disabled.
		if (mainCamera != null)
		{
			mainCamera.fieldOfView = DEFAULT_CAMERA_FOV;
		}
	}
}

/// <summary>
/// An achievement counts as complete once progress reaches 100, as DidCompleteAchievement checks.
/// </summary>
[Serializable]
public class PlayerAchievement
{
	public AchievementIdentifier identifier;
	/// <summary>
	/// An obscured type from the anti-cheat library, which holds the value in a hidden form in
	/// memory and converts implicitly to and from double.
	/// </summary>
	public ObscuredDouble progress;

	public PlayerAchievement() {}

	public PlayerAchievement(AchievementIdentifier identifier, double progress = 0f)
	{
		this.identifier = identifier;
		this.progress = progress;
	}
}

[Serializable]
public class PlayerAchievementModel
{
	public bool completedNewAchievement;

	public List<PlayerAchievement> data = new List<PlayerAchievement>();
	public ObscuredDouble goldEarnedInRaces = 0.0;
	public ObscuredDouble destructablesKilledInRaces = 0.0;

	public PlayerAchievementModel() {}

	public PlayerAchievementModel(List<PlayerAchievement> data)
	{
		this.data = new List<PlayerAchievement>(data);
	}

	/// <summary>
	/// Lazily adds a zero-progress entry for an unknown identifier, so even read-only calls such as
	/// DidCompleteAchievement can grow data.
	/// </summary>
	public PlayerAchievement GetById(AchievementIdentifier identifier)
	{
		if (!data.TryFindSafe(i => i.identifier == identifier,
			out PlayerAchievement achievement))
		{
			achievement = new PlayerAchievement(identifier);
			data.Add(achievement);
		}

		return achievement;
	}

	public bool DidCompleteAchievement(AchievementIdentifier identifier)
	{
		PlayerAchievement achievement = GetById(identifier);
		return achievement.progress >= 100.0;
	}

	public void SetAchievementProgress(AchievementIdentifier identifier, ObscuredDouble progress)
	{
		PlayerAchievement achievement = GetById(identifier);
		achievement.progress = progress;
	}

	public static PlayerAchievementModel Merge(PlayerAchievementModel primary, PlayerAchievementModel secondary)
	{
		// The list is new, but it holds the same PlayerAchievement objects as primary, so the
		// progress raised below also shows on primary's entries.
		PlayerAchievementModel merged = new PlayerAchievementModel(primary.data);
		merged.goldEarnedInRaces = primary.goldEarnedInRaces;
		merged.destructablesKilledInRaces = primary.destructablesKilledInRaces;

		// Each counter keeps the larger value: primary gold 120 and secondary gold 150 merge to
		// 150.
		if (secondary.goldEarnedInRaces > merged.goldEarnedInRaces) {
			merged.goldEarnedInRaces = secondary.goldEarnedInRaces;
		}

		if (secondary.destructablesKilledInRaces > merged.destructablesKilledInRaces) {
			merged.destructablesKilledInRaces = secondary.destructablesKilledInRaces;
		}

		merged.completedNewAchievement = primary.completedNewAchievement || secondary.completedNewAchievement;

		// Entries are matched by identifier and keep the higher progress; secondary entries with
		// no match are appended as the same objects.
		foreach (PlayerAchievement secondaryUnlock in secondary.data)
		{
			if (merged.data.TryFindSafe(j => j.identifier == secondaryUnlock.identifier, out PlayerAchievement mergedUnlock))
			{
				mergedUnlock.progress = Math.Max((double)mergedUnlock.progress, (double)secondaryUnlock.progress);
			}
			else merged.data.Add(secondaryUnlock);
		}

		return merged;
	}

	public void GiveAchievementReward(AchievementIdentifier identifier)
	{
		bool isMainMenu = TSSceneManager.IsActiveScene("MainMenu");
		// The scene label reported with the reward is "Menu" only when the main menu is the active
		// scene, and "Ingame" otherwise.
		string scene = isMainMenu ? "Menu" : "Ingame";

		var achievement = DataSheetManager.AchievementModel.GetDataSheetRecord(identifier);

		UREvents.TrackUnlockAchievement(achievement.name);
		DaltavikEvents.TrackMilestoneAchievedEvent("achievement_" + achievement.name);
		// The unlock is reported to two event trackers first, and then the record's reward data is
		// granted through the reward manager.
		SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Achievement,
			new DataReward(achievement.rewardData),
			scene,
			string.Empty,
			null,
			0,
			false);
	}
}
