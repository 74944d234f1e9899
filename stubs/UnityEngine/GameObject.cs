// Engine stand-in: GameObject, a named, activatable holder of components with a Transform,
// living in a scene. Adding a component runs Awake, then OnEnable when the object is active.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private static readonly List<GameObject> live = new List<GameObject>();

		internal readonly List<Component> ComponentList = new List<Component>();

		private bool activeSelfValue = true;

		internal SceneData sceneData;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool wantsRect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			Transform t0 = wantsRect ? new RectTransform() : new Transform();
			t0.Attach(this);
			ComponentList.Add(t0);
			live.Add(this);
			SceneManager.AddRoot(this, null);
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					StandInAddComponent(type);
				}
			}
		}

		internal static IEnumerable<GameObject> AllLive()
		{
			return live.ToArray();
		}

		internal static void Forget(GameObject go)
		{
			live.Remove(go);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return (Transform)ComponentList[0]; }
		}

		public int layer { get; set; }

		/// <summary>
		/// The tag, as scene data sets it.
		/// </summary>
		[SerializeField]
		internal string m_TagString = "Untagged";

		public bool isStatic { get; set; }

		public Scene scene
		{
			get { return new Scene(transform.root.gameObject.sceneData); }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed || !activeSelfValue)
				{
					return false;
				}
				Transform parent = transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public bool CompareTag(string otherTag)
		{
			return m_TagString == otherTag;
		}

		/// <summary>
		/// Children that become active in the hierarchy get Awake (the first time) and OnEnable;
		/// those that become inactive get OnDisable and lose their coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeSelfValue == value || isDestroyed)
			{
				return;
			}
			List<GameObject> subtree = Subtree();
			bool[] before = subtree.Select(g => g.activeInHierarchy).ToArray();
			activeSelfValue = value;
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject g = subtree[i];
				if (before[i] == g.activeInHierarchy)
				{
					continue;
				}
				if (value)
				{
					g.RunActivation();
				}
				else
				{
					g.RunDeactivation();
				}
			}
		}

		internal List<GameObject> Subtree()
		{
			List<GameObject> result = new List<GameObject>();
			CollectSubtree(result);
			return result;
		}

		private void CollectSubtree(List<GameObject> result)
		{
			result.Add(this);
			foreach (Transform child in transform.Children.ToArray())
			{
				child.gameObject.CollectSubtree(result);
			}
		}

		internal void RunActivation()
		{
			foreach (Component c in ComponentList.ToArray())
			{
				if (c.isDestroyed || c.gameObject != this)
				{
					continue;
				}
				if (!activeInHierarchy)
				{
					return;
				}
				c.EnsureAwake();
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled)
				{
					b.RunEnable();
				}
			}
		}

		internal void RunDeactivation()
		{
			foreach (Component c in ComponentList.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null)
				{
					b.RunDisable();
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.StopAllCoroutines();
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)StandInAddComponent(typeof(T));
		}

		/// <summary>
		/// The stand-in's own, for tests: AddComponent with a type known only when running.
		/// </summary>
		public Component StandInAddComponent(Type componentType)
		{
			Component c = CreateComponent(componentType);
			if (activeInHierarchy)
			{
				c.EnsureAwake();
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && activeInHierarchy && !c.isDestroyed)
				{
					b.RunEnable();
				}
			}
			return c;
		}

		/// <summary>
		/// Adds the component (and those it requires) without running its messages.
		/// </summary>
		internal Component CreateComponent(Type componentType, bool addRequired = true)
		{
			if (typeof(RectTransform).IsAssignableFrom(componentType))
			{
				if (!(transform is RectTransform))
				{
					RectTransform rect = new RectTransform();
					rect.TakeOver(transform);
					ComponentList[0] = rect;
				}
				return transform;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return transform;
			}
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!addRequired)
				{
					break;
				}
				foreach (Type requiredType in required.Types())
				{
					if (GetComponent(requiredType) == null)
					{
						CreateComponent(requiredType).EnsureAwakeIfActive();
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			ComponentList.Add(c);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			ComponentList.Remove(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in ComponentList)
			{
				if (!c.isDestroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return ComponentList.Where(c => !c.isDestroyed && c is T).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return ComponentList.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject g in Subtree())
			{
				if (!includeInactive && !g.activeInHierarchy)
				{
					continue;
				}
				found.AddRange(g.GetComponents(type));
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentsInParent<T>().FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					found.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// The stand-in's own, for tests: calls the named method on every component that has it,
		/// as the engine's messages do (a trigger entered, for one).
		/// </summary>
		public void StandInSendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in ComponentList.ToArray())
			{
				if (c is MonoBehaviour)
				{
					received |= Messages.Send(c, methodName, value == null ? new object[0] : new object[] { value });
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	/// <summary>
	/// Finds and calls the engine's message methods (Awake, Update, OnDestroy...) by name, public
	/// or not, declared on the component's class or a base class.
	/// </summary>
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argumentCount)
		{
			(Type, string, int) key = (type, name, argumentCount);
			MethodInfo method;
			if (cache.TryGetValue(key, out method))
			{
				return method;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount && !m.IsGenericMethodDefinition);
				if (method != null)
				{
					break;
				}
			}
			cache[key] = method;
			return method;
		}

		/// <summary>
		/// Runs the message; an exception is logged, as the engine does, and does not stop the
		/// caller. Returns whether the method exists.
		/// </summary>
		internal static bool Send(object target, string name, object[] args, Action<object> onResult = null)
		{
			MethodInfo method = Find(target.GetType(), name, args.Length);
			if (method == null)
			{
				return false;
			}
			try
			{
				object result = method.Invoke(target, args);
				if (onResult != null)
				{
					onResult(result);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}
	}
}
