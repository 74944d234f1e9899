using UnityEngine;

/// <summary>
/// The camera that renders the level. It takes the pose and field of view of whichever camera it
/// is set to (a ride's follow camera, the menu camera, the editor camera), blending from its
/// current view to the new one over a given time.
/// </summary>
public class MainCamera : MonoBehaviour
{
	/// <summary>
	/// Blends a view (position, rotation, field of view) from a starting view to a camera over a
	/// duration, along a linear or smoothed curve.
	/// </summary>
	public class Blender
	{
		public enum FadeCurve
		{
			Linear,
			Smooth
		}

		private Vector3 fromPosition;
		private Quaternion fromRotation;
		private float fromFieldOfView;
		private float duration;
		private float elapsed;
		private FadeCurve curve;

		public void Begin(Transform from, float fromFieldOfView, float duration, FadeCurve curve)
		{
			fromPosition = from.position;
			fromRotation = from.rotation;
			this.fromFieldOfView = fromFieldOfView;
			this.duration = Mathf.Max(0f, duration);
			this.curve = curve;
			elapsed = 0f;
		}

		/// <summary>
		/// Blend weight of the target after the given progress from 0 to 1: itself when linear,
		/// eased in and out (3t² − 2t³) when smooth.
		/// </summary>
		public static float Evaluate(FadeCurve curve, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			if (curve == FadeCurve.Smooth)
			{
				return t * t * (3f - 2f * t);
			}
			return t;
		}

		/// <summary>
		/// Advances the blend and writes the blended view of the target onto the given transform and
		/// camera.
		/// </summary>
		public void Apply(Transform transform, Camera camera, Camera target, float deltaTime)
		{
			elapsed += deltaTime;
			float weight = duration > 0f ? Evaluate(curve, elapsed / duration) : 1f;

			Transform targetTransform = target.transform;
			transform.SetPositionAndRotation(
				Vector3.Lerp(fromPosition, targetTransform.position, weight),
				Quaternion.Lerp(fromRotation, targetTransform.rotation, weight));

			if (camera != null)
			{
				camera.fieldOfView = Mathf.Lerp(fromFieldOfView, target.fieldOfView, weight);
			}
		}
	}

	[SerializeField]
	private Camera cameraComponent;

	private Camera target;
	private readonly Blender blender = new Blender();

	/// <summary>
	/// The camera component that renders.
	/// </summary>
	public Camera Camera
	{
		get
		{
			if (cameraComponent == null)
			{
				cameraComponent = GetComponent<Camera>();
			}
			return cameraComponent;
		}
	}

	/// <summary>
	/// Follows another camera from now on, blending from the current view over blendTime seconds
	/// (0 cuts at once). A null camera stops following and keeps the current view.
	/// </summary>
	public void SetCamera(Camera camera, float blendTime, Blender.FadeCurve curve)
	{
		target = camera;
		if (camera == null)
		{
			return;
		}

		blender.Begin(transform, Camera != null ? Camera.fieldOfView : camera.fieldOfView, blendTime, curve);
		if (blendTime <= 0f)
		{
			blender.Apply(transform, Camera, camera, 0f);
		}
	}

	private void LateUpdate()
	{
		if (target == null || target == Camera)
		{
			return;
		}

		blender.Apply(transform, Camera, target, Time.unscaledDeltaTime);
	}
}
