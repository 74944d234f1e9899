using UnityEngine;

/// <summary>
/// The level editor's handles on the selected piece: a move handle and a rotate handle that follow
/// Piece.Selected and are shown only while a piece is selected and no test race runs. Pieces live
/// on the track plane (z = 0) and are kept inside the editor's bounds.
/// </summary>
public class Manipulator : SingleSceneSingleton<Manipulator>
{
	public ManipulatorHandle MoveHandle;
	public ManipulatorHandle RotateHandle;

	[Tooltip("Parent of the handles' graphics; shown while a piece is selected.")]
	[SerializeField]
	private GameObject handlesRoot;

	protected override void Awake()
	{
		SetInstance(this);
	}

	private void LateUpdate()
	{
		Piece target = Piece.Selected;
		bool isTesting = SingleSceneSingleton<LevelManager>.Exists && SingleSceneSingleton<LevelManager>.Instance.IsLevelEditorTesting;
		bool show = target != null && !isTesting;

		SetHandlesVisible(show);

		if (show)
		{
			// A piece placed by a tap lands where the pointer was; it is kept inside the bounds as
			// a dragged one is.
			Vector3 position = target.transform.position;
			Vector3 kept = KeepInBounds(position);
			if (kept != position)
			{
				target.transform.position = kept;
				target.Data.Position = target.transform.localPosition;
			}

			// The handles stay on the piece.
			transform.position = target.transform.position;
		}
	}

	/// <summary>
	/// Lets go of the selected piece and hides the handles.
	/// </summary>
	public void Hide()
	{
		Piece.Selected = null;
		SetHandlesVisible(false);
	}

	private void SetHandlesVisible(bool visible)
	{
		if (handlesRoot != null && handlesRoot.activeSelf != visible)
		{
			handlesRoot.SetActive(visible);
		}
	}

	/// <summary>
	/// The point of the track plane (z = 0) under a screen position, seen through the editor's
	/// camera.
	/// </summary>
	public static Vector3 ScreenToTrackPlane(Vector2 screenPosition)
	{
		Camera camera = SingleSceneSingleton<LevelEditorCamera>.Exists ? SingleSceneSingleton<LevelEditorCamera>.Instance.levelEditorCamera : Camera.main;
		if (camera == null)
		{
			return Vector3.zero;
		}

		Ray ray = camera.ScreenPointToRay(screenPosition);
		if (Mathf.Abs(ray.direction.z) < 1e-6f)
		{
			return new Vector3(ray.origin.x, ray.origin.y, 0f);
		}

		return ray.origin - ray.direction / ray.direction.z * ray.origin.z;
	}

	/// <summary>
	/// A world position moved inside the editor's bounds (a rectangle of the track plane, in the
	/// bounds object's space); unchanged when the scene has no bounds.
	/// </summary>
	public static Vector3 KeepInBounds(Vector3 worldPosition)
	{
		if (!SingleSceneSingleton<LevelEditorBounds>.Exists)
		{
			return worldPosition;
		}

		LevelEditorBounds bounds = SingleSceneSingleton<LevelEditorBounds>.Instance;
		Rect rect = bounds.Bounds;
		if (rect.width <= 0f || rect.height <= 0f)
		{
			return worldPosition;
		}

		Vector3 local = bounds.transform.InverseTransformPoint(worldPosition);
		local.x = Mathf.Clamp(local.x, rect.xMin, rect.xMax);
		local.y = Mathf.Clamp(local.y, rect.yMin, rect.yMax);
		return bounds.transform.TransformPoint(local);
	}
}
