// Engine stand-in: UnityEngine.Object, the base of every engine object. A destroyed object
// compares equal to null through == and converts to false, as the engine's objects do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceId = 1;

		private readonly int instanceId = nextInstanceId++;

		private string objectName = string.Empty;

		internal bool isDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if (otherObject == null && other != null)
			{
				return false;
			}
			return this == otherObject;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>
		/// Takes effect at the end of the frame, or after t seconds of scaled time.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static Object Instantiate(Object original)
		{
			return Instantiate(original, null, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Object copy = ObjectCloner.Clone(original, parent, instantiateInWorldSpace);
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object copy = Instantiate(original, parent, true);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy is Component ? ((Component)copy).transform : null);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return StandInFindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] StandInFindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		/// <summary>
		/// Live objects of active game objects, enabled or not, in creation order.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.ComponentList)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}
}
