using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Tests.Ui
{
	/// <summary>
	/// What a finished prefab holds that the tests' screens would otherwise lack: every serialized
	/// reference to a plain UI element (a GameObject, an engine UI component, an effect group) that
	/// was not set is given its own child object, and serializable plain classes, lists and arrays
	/// are made, as the engine makes them, with their UI references filled the same way. References to the game's
	/// own screens and handlers are left to the scene that wires them.
	/// </summary>
	public static class Prefab
	{
		public static T Complete<T>(T target) where T : Component
		{
			Fill(target, target.transform, target.GetType().Name);
			return target;
		}

		private static void Fill(object target, Transform parent, string owner)
		{
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
					if (!serialized || field.IsNotSerialized || field.IsInitOnly || field.GetValue(target) != null && !IsDestroyed(field.GetValue(target)))
					{
						continue;
					}
					object value = Make(field.FieldType, parent, owner + "." + field.Name);
					if (value != null)
					{
						field.SetValue(target, value);
					}
				}
			}
		}

		private static bool IsDestroyed(object value)
		{
			return value is UnityEngine.Object && (UnityEngine.Object)value == null;
		}

		private static object Make(Type type, Transform parent, string name)
		{
			if (type == typeof(GameObject))
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(parent, false);
				return child;
			}
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && IsUiElement(type))
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(parent, false);
				return type == typeof(Transform) ? child.transform : child.AddComponent(type);
			}
			// Serialized lists and arrays are never null, at worst empty.
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type) && type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object instance = Activator.CreateInstance(type, true);
				Fill(instance, parent, name);
				return instance;
			}
			return null;
		}

		private static bool IsUiElement(Type type)
		{
			return (type.Namespace != null && type.Namespace.StartsWith("UnityEngine")) || type == typeof(TSGUI.TSEffectsGroup);
		}
	}
}
