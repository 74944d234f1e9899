// Engine stand-in: Instantiate's copy. A game object is copied with its children and the
// serialized fields of its components (public or [SerializeField]); references inside the copied
// hierarchy point at the copies, other references stay. Awake and OnEnable then run on the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Object Clone(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyAllFields(original, copy);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? component.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject clone = CreateCopies(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopySerializedFields(pair.Key, pair.Value, map);
				}
			}
			if (parent != null)
			{
				Vector3 worldPosition = source.transform.position;
				Quaternion worldRotation = source.transform.rotation;
				clone.transform.SetParent(parent, false);
				if (instantiateInWorldSpace)
				{
					clone.transform.position = worldPosition;
					clone.transform.rotation = worldRotation;
				}
			}
			foreach (GameObject g in clone.Subtree())
			{
				if (g.activeInHierarchy)
				{
					g.RunActivation();
				}
			}
			return go != null ? (Object)clone : map[component];
		}

		private static GameObject CreateCopies(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			if (!source.activeSelf)
			{
				copy.SetActive(false);
			}
			copy.layer = source.layer;
			copy.m_TagString = source.m_TagString;
			foreach (Component c in source.ComponentList)
			{
				if (c.isDestroyed)
				{
					continue;
				}
				Component cc = copy.CreateComponent(c.GetType(), false);
				if (!(c is Transform))
				{
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled)
					{
						((Behaviour)cc).enabled = false;
					}
				}
				map[c] = cc;
			}
			Transform t = source.transform;
			Transform ct = copy.transform;
			map[t] = ct;
			ct.localPosition = t.localPosition;
			ct.localRotation = t.localRotation;
			ct.localScale = t.localScale;
			RectTransform rt = t as RectTransform;
			RectTransform crt = ct as RectTransform;
			if (rt != null && crt != null)
			{
				crt.anchorMin = rt.anchorMin;
				crt.anchorMax = rt.anchorMax;
				crt.pivot = rt.pivot;
				crt.sizeDelta = rt.sizeDelta;
			}
			foreach (Transform child in t.Children)
			{
				GameObject childCopy = CreateCopies(child.gameObject, map);
				childCopy.transform.SetParent(ct, false);
			}
			return copy;
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					yield return field;
				}
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			return !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)
				&& (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
		}

		private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
			{
				if (IsSerialized(field))
				{
					field.SetValue(target, CopyValue(field.GetValue(source), map));
				}
			}
		}

		private static void CopyAllFields(object source, object target)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
			{
				if (!field.IsInitOnly)
				{
					field.SetValue(target, field.GetValue(source));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null)
			{
				return null;
			}
			Object engineObject = value as Object;
			if (!ReferenceEquals(engineObject, null))
			{
				Object mapped;
				return map.TryGetValue(engineObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || !type.Namespace.StartsWith("System")) && !(value is Delegate))
			{
				object copy = type.IsValueType ? value : NewSerializedInstance(type);
				if (!type.IsValueType)
				{
					CopySerializedFields(value, copy, map);
				}
				return copy;
			}
			return value;
		}

		/// <summary>
		/// A new object of a serialized class: by its parameterless constructor, or, as the
		/// engine's serializer does for a class without one, uninitialized (its serialized fields
		/// are copied over after).
		/// </summary>
		private static object NewSerializedInstance(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		private sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Object a, Object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(Object o)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
			}
		}
	}
}
