// Engine stand-in: Component, Behaviour and MonoBehaviour, with the engine's messages (Awake,
// OnEnable, Start, Update, OnDisable, OnDestroy...) and coroutines.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		internal bool awoken;

		internal void Attach(GameObject go)
		{
			owner = go;
		}

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set
			{
				if (owner != null)
				{
					owner.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		internal void EnsureAwakeIfActive()
		{
			if (owner.activeInHierarchy)
			{
				EnsureAwake();
			}
		}

		internal void EnsureAwake()
		{
			if (awoken || isDestroyed)
			{
				return;
			}
			awoken = true;
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null)
			{
				EngineLoop.Register(mb);
				Messages.Send(this, "Awake", new object[0]);
			}
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return owner.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool enabledValue = true;

		/// <summary>
		/// True between OnEnable and OnDisable.
		/// </summary>
		internal bool isEnabledInHierarchy;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
				{
					return;
				}
				enabledValue = value;
				if (isDestroyed || !gameObject.activeInHierarchy)
				{
					return;
				}
				if (value)
				{
					EnsureAwake();
					RunEnable();
				}
				else
				{
					RunDisable();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return !isDestroyed && enabledValue && awoken && gameObject.activeInHierarchy; }
		}

		internal void RunEnable()
		{
			if (isEnabledInHierarchy || isDestroyed)
			{
				return;
			}
			isEnabledInHierarchy = true;
			OnEnabledByEngine();
			Messages.Send(this, "OnEnable", new object[0]);
		}

		internal void RunDisable()
		{
			if (!isEnabledInHierarchy)
			{
				return;
			}
			isEnabledInHierarchy = false;
			Messages.Send(this, "OnDisable", new object[0]);
			OnDisabledByEngine();
		}

		/// <summary>
		/// Lets engine components (cameras, rigidbodies...) follow their own enabled state.
		/// </summary>
		internal virtual void OnEnabledByEngine()
		{
		}

		internal virtual void OnDisabledByEngine()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Runs the routine up to its first yield now. On an inactive object it is not started and
		/// null is returned, as the engine does.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (isDestroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineLoop.StopCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopAllCoroutines(this);
		}
	}
}
