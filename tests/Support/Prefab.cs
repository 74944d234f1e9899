using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TSGUI;
using UnityEngine;

namespace Tests.Support
{
	/// <summary>
	/// What a finished prefab holds that the tests' objects would otherwise lack: every serialized
	/// reference to a plain engine or UI part (a GameObject, an engine component, an effects group)
	/// that is not set gets its own child object, and serialized lists, arrays and serializable
	/// field objects are made, as the engine never leaves them empty, with their parts filled the
	/// same way. References to the game's own components are left to the scene that wires them.
	/// </summary>
	public static class Prefab
	{
		public static T Complete<T>(T target) where T : Component
		{
			Fill(target);
			return target;
		}

		/// <summary>
		/// Fills target's parts; those of a component are its children.
		/// </summary>
		public static void Fill(object target)
		{
			Fill(target, target as Component, 0);
		}

		private static void Fill(object target, Component owner, int depth)
		{
			if (depth > 4)
			{
				return;
			}
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(field))
					{
						continue;
					}
					object value = field.GetValue(target);
					Type fieldType = field.FieldType;
					if (value is UnityEngine.Object && (UnityEngine.Object)value != null)
					{
						continue;
					}
					if (fieldType == typeof(GameObject))
					{
						field.SetValue(target, ChildObject(owner, field.Name));
					}
					else if (typeof(Component).IsAssignableFrom(fieldType) && IsPrefabPart(fieldType))
					{
						field.SetValue(target, ChildObject(owner, field.Name).StandInAddComponent(fieldType));
					}
					else if (fieldType.IsArray && value == null)
					{
						field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
					}
					else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) && value == null)
					{
						field.SetValue(target, Activator.CreateInstance(fieldType));
					}
					else if (IsSerializableObject(fieldType))
					{
						if (value == null)
						{
							value = Activator.CreateInstance(fieldType, true);
							field.SetValue(target, value);
						}
						Fill(value, owner, depth + 1);
					}
				}
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		/// <summary>
		/// Engine and UI parts and the screens' effects groups; not the game's own components.
		/// </summary>
		private static bool IsPrefabPart(Type type)
		{
			if (type.IsAbstract)
			{
				return false;
			}
			string space = type.Namespace ?? string.Empty;
			return space.StartsWith("UnityEngine", StringComparison.Ordinal) || type == typeof(TSEffectsGroup);
		}

		private static bool IsSerializableObject(Type type)
		{
			return type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(string)
				&& type.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(type)
				&& !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static GameObject ChildObject(Component owner, string name)
		{
			GameObject go = new GameObject(name);
			if (owner != null)
			{
				go.transform.SetParent(owner.transform, false);
			}
			return go;
		}
	}
}
