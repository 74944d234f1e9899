// Engine stand-in: Transform and RectTransform, the hierarchy and the local and world position,
// rotation and scale of a game object (real formulas).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;

		internal readonly List<Transform> Children = new List<Transform>();

		private Vector3 localPositionValue = Vector3.zero;

		private Quaternion localRotationValue = Quaternion.identity;

		private Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPositionValue : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPositionValue); }
			set { localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 parentScale = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				return new Vector3(parentScale.x * localScaleValue.x, parentScale.y * localScaleValue.y, parentScale.z * localScaleValue.z);
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public IEnumerator GetEnumerator()
		{
			return Children.ToList().GetEnumerator();
		}

		/// <summary>
		/// With worldPositionStays the world position, rotation and scale are kept; otherwise the
		/// local ones are.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			SceneData scene = root.gameObject.sceneData;
			DetachFromParent();
			if (p == null)
			{
				SceneManager.AddRoot(gameObject, scene);
			}
			else
			{
				SceneManager.RemoveRoot(gameObject);
				parentTransform = p;
				p.Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		internal void DetachFromParent()
		{
			if (parentTransform != null)
			{
				parentTransform.Children.Remove(this);
				parentTransform = null;
			}
		}

		/// <summary>
		/// Takes the place of another transform on the same object (a RectTransform replacing the
		/// plain one).
		/// </summary>
		internal void TakeOver(Transform other)
		{
			Attach(other.gameObject);
			localPositionValue = other.localPositionValue;
			localRotationValue = other.localRotationValue;
			localScaleValue = other.localScaleValue;
			parentTransform = other.parentTransform;
			if (parentTransform != null)
			{
				parentTransform.Children[parentTransform.Children.IndexOf(other)] = this;
			}
			Children.AddRange(other.Children);
			foreach (Transform child in Children)
			{
				child.parentTransform = this;
			}
			other.Children.Clear();
			other.isDestroyed = true;
		}

		public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
		{
			position = newPosition;
			rotation = newRotation;
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion delta = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * delta;
			}
			else
			{
				rotation = delta * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return localToWorldMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null)
			{
				return;
			}
			List<Transform> siblings = parentTransform.Children;
			siblings.Remove(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>
		/// The pivot's position from the anchors; kept as the local x and y.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		private Vector2 ParentSize
		{
			get
			{
				RectTransform p = parent as RectTransform;
				return p == null ? Vector2.zero : p.rect.size;
			}
		}

		/// <summary>
		/// The size is sizeDelta plus the part of the parent's size between the anchors.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize;
				Vector2 size = new Vector2(sizeDelta.x + (anchorMax.x - anchorMin.x) * parentSize.x, sizeDelta.y + (anchorMax.y - anchorMin.y) * parentSize.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 parentSize = ParentSize;
			Vector2 delta = sizeDelta;
			if (axis == Axis.Horizontal)
			{
				delta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
			}
			else
			{
				delta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
			}
			sizeDelta = delta;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			Matrix4x4 m = localToWorldMatrix;
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = m.MultiplyPoint3x4(fourCornersArray[i]);
			}
		}
	}
}
