// Stand-in for the engine's event system (UnityEngine.EventSystems.EventSystem): the current one
// and the selected game object, whose handlers get OnDeselect and OnSelect. There is no real input
// and no raycasting: a test or the game calls the handler methods itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> systems = new List<EventSystem>();

		private GameObject m_CurrentSelected;

		private bool m_SelectionGuard;

		/// <summary>
		/// The first enabled event system (the one enabled earliest).
		/// </summary>
		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		/// <summary>
		/// The old selection's IDeselectHandlers get OnDeselect, then the new one's ISelectHandlers
		/// get OnSelect.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected)
				{
					return;
				}
				Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
			base.OnDisable();
		}

		/// <summary>
		/// Calls the handler on the target's active and enabled components of that kind, as the
		/// engine's event execution does. Returns whether any was called.
		/// </summary>
		internal static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
			{
				return false;
			}
			bool handled = false;
			foreach (T handler in target.GetComponents<T>())
			{
				Behaviour behaviour = handler as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				handled = true;
			}
			return handled;
		}
	}
}
