// Engine stand-in: Camera. Nothing is drawn, but the projection is real: the perspective matrix,
// the view matrix from the transform, and the screen/viewport/world conversions over a 1920x1080
// screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// The screen's size in pixels.
		/// </summary>
		internal const int ScreenWidth = 1920;

		internal const int ScreenHeight = 1080;

		/// <summary>
		/// Enabled cameras on active objects, in the order they were enabled.
		/// </summary>
		private static readonly List<Camera> enabledCameras = new List<Camera>();

		[SerializeField]
		private float fieldOfViewValue = 60f;

		[SerializeField]
		private float nearClipPlaneValue = 0.3f;

		[SerializeField]
		private float farClipPlaneValue = 1000f;

		[SerializeField]
		private Rect rectValue = new Rect(0f, 0f, 1f, 1f);

		[SerializeField]
		private RenderTexture targetTextureValue;

		private Matrix4x4 customProjection;

		private bool hasCustomProjection;

		/// <summary>
		/// The first enabled camera tagged "MainCamera", or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in enabledCameras)
				{
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		static Camera()
		{
			EngineLoop.FrameRender += () =>
			{
				foreach (Camera camera in enabledCameras.Where(c => c.isActiveAndEnabled).ToArray())
				{
					camera.Render();
				}
			};
		}

		internal override void OnEnabledByEngine()
		{
			if (!enabledCameras.Contains(this))
			{
				enabledCameras.Add(this);
			}
		}

		internal override void OnDisabledByEngine()
		{
			enabledCameras.Remove(this);
		}

		/// <summary>
		/// Vertical field of view in degrees, kept within (0, 179].
		/// </summary>
		public float fieldOfView
		{
			get { return fieldOfViewValue; }
			set { fieldOfViewValue = Mathf.Clamp(value, 1e-05f, 179f); }
		}

		private Rect pixelRect
		{
			get { return new Rect(rectValue.x * ScreenWidth, rectValue.y * ScreenHeight, rectValue.width * ScreenWidth, rectValue.height * ScreenHeight); }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		/// <summary>
		/// Width over height of the pixel rect.
		/// </summary>
		private float aspect
		{
			get
			{
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
		}

		/// <summary>
		/// The texture drawn into instead of the screen: none is set, so the screen.
		/// </summary>
		public RenderTexture targetTexture
		{
			get { return targetTextureValue; }
		}

		/// <summary>
		/// The set matrix, else the perspective one from the camera's settings.
		/// </summary>
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (hasCustomProjection)
				{
					return customProjection;
				}
				return Matrix4x4.Perspective(fieldOfViewValue, aspect, nearClipPlaneValue, farClipPlaneValue);
			}
			set
			{
				customProjection = value;
				hasCustomProjection = true;
			}
		}

		/// <summary>
		/// Goes back to the matrix from the camera's settings.
		/// </summary>
		public void ResetProjectionMatrix()
		{
			hasCustomProjection = false;
		}

		/// <summary>
		/// World to camera space, which looks down its negative z (the inverse of the transform's
		/// position and rotation with z flipped).
		/// </summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 cameraToWorld = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * cameraToWorld.inverse;
			}
		}

		private Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		/// <summary>
		/// Viewport position (0..1 over the camera's rect) and, in z, the distance in world units
		/// in front of the camera.
		/// </summary>
		private Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1e-7f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		private Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		private Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		/// <summary>
		/// The world point at the viewport position, z world units in front of the camera.
		/// </summary>
		private Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			ViewportLine(position, out near, out far);
			float depthDelta = far.z - near.z;
			float t = depthDelta != 0f ? (-position.z - near.z) / depthDelta : 0f;
			Vector3 view = near + (far - near) * t;
			return cameraToWorldMatrix.MultiplyPoint3x4(view);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// The ray from the near plane through the viewport position.
		/// </summary>
		private Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near;
			Vector3 far;
			ViewportLine(position, out near, out far);
			Matrix4x4 toWorld = cameraToWorldMatrix;
			Vector3 origin = toWorld.MultiplyPoint3x4(near);
			return new Ray(origin, toWorld.MultiplyPoint3x4(far) - origin);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// The camera-space points on the near and far planes that project to the viewport
		/// position.
		/// </summary>
		private void ViewportLine(Vector3 viewport, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inverse = projectionMatrix.inverse;
			float x = viewport.x * 2f - 1f;
			float y = viewport.y * 2f - 1f;
			near = inverse.MultiplyPoint(new Vector3(x, y, -1f));
			far = inverse.MultiplyPoint(new Vector3(x, y, 1f));
		}

		/// <summary>
		/// Renders once a frame: nothing is drawn, but the camera's scripts get OnPreCull,
		/// OnPreRender, OnRenderObject and OnPostRender, as the engine sends them.
		/// </summary>
		private void Render()
		{
			SendRenderMessage("OnPreCull");
			SendRenderMessage("OnPreRender");
			SendRenderMessage("OnRenderObject");
			SendRenderMessage("OnPostRender");
		}

		private void SendRenderMessage(string message)
		{
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
			{
				if (b.isActiveAndEnabled)
				{
					Messages.Send(b, message, new object[0]);
				}
			}
		}
	}
}
