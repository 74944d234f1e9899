using UnityEngine;

/// <summary>
/// Keeps a screen-space interface element over a world object. The element stays inside the
/// screen, a margin from its edges; when it has to be held back, ClampDirection tells on which side
/// the object lies.
/// </summary>
public class GUIObjectFollower : MonoBehaviour
{
	public Transform Target;

	[Tooltip("Camera that sees the target; the level's main camera when empty.")]
	[SerializeField]
	private Camera worldCamera;

	[SerializeField]
	private Vector3 worldOffset = Vector3.zero;

	[Tooltip("Distance in pixels the element keeps from the screen edges.")]
	[SerializeField]
	private float screenMargin = 48f;

	private Direction clampDirection = Direction.None;

	/// <summary>
	/// The side of the screen the target is beyond, or None while it is on screen.
	/// </summary>
	public Direction ClampDirection
	{
		get { return clampDirection; }
	}

	private Camera GetCamera()
	{
		if (worldCamera != null)
		{
			return worldCamera;
		}

		if (SingleSceneSingleton<LevelManager>.Exists && SingleSceneSingleton<LevelManager>.Instance.MainCamera != null)
		{
			return SingleSceneSingleton<LevelManager>.Instance.MainCamera.Camera;
		}

		return Camera.main;
	}

	private void LateUpdate()
	{
		Camera cam = GetCamera();
		if (Target == null || cam == null)
		{
			return;
		}

		Vector3 screenPoint = cam.WorldToScreenPoint(Target.position + worldOffset);
		// Behind the camera the projection is mirrored; flipping it keeps the arrow on the right
		// side.
		if (screenPoint.z < 0f)
		{
			screenPoint.x = Screen.width - screenPoint.x;
			screenPoint.y = Screen.height - screenPoint.y;
		}

		float minX = screenMargin;
		float maxX = Screen.width - screenMargin;
		float minY = screenMargin;
		float maxY = Screen.height - screenMargin;

		bool left = screenPoint.x < minX;
		bool right = screenPoint.x > maxX;
		bool below = screenPoint.y < minY;
		bool above = screenPoint.y > maxY;

		clampDirection = GetDirection(left, right, above, below);

		screenPoint.x = Mathf.Clamp(screenPoint.x, minX, Mathf.Max(minX, maxX));
		screenPoint.y = Mathf.Clamp(screenPoint.y, minY, Mathf.Max(minY, maxY));
		screenPoint.z = 0f;
		transform.position = screenPoint;
	}

	private static Direction GetDirection(bool left, bool right, bool above, bool below)
	{
		if (left)
		{
			return above ? Direction.UpperLeft : (below ? Direction.BottomLeft : Direction.Left);
		}
		if (right)
		{
			return above ? Direction.UpperRight : (below ? Direction.BottomRight : Direction.Right);
		}
		if (above)
		{
			return Direction.Up;
		}
		if (below)
		{
			return Direction.Down;
		}
		return Direction.None;
	}
}
