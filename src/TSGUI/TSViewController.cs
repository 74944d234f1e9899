using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// A screen shown by a TSNavigationController (or by the PopupController). The controller that
	/// shows it raises ViewWillAppear, runs StartTransitionIn, then raises ViewDidAppear; hiding it
	/// raises ViewWillDisappear, runs StartTransitionOut and raises ViewDidDisappear. The transitions
	/// play the screen's effect groups; a screen without them fades its CanvasGroup (if it has one)
	/// over transitionDuration seconds of real time.
	/// </summary>
	public class TSViewController : MonoBehaviour
	{
		[Header("Transitions")]
		[SerializeField] private List<TSEffectsGroup> transitionInEffects = new List<TSEffectsGroup>();
		[SerializeField] private List<TSEffectsGroup> transitionOutEffects = new List<TSEffectsGroup>();
		[SerializeField] private float transitionDuration = 0.25f;

		private Coroutine transitionRoutine;
		private bool transitionRunning;

		/// <summary>
		/// The navigation controller whose stack holds this screen; set when it is pushed.
		/// </summary>
		public TSNavigationController NavigationController { get; internal set; }

		/// <summary>
		/// True while this screen's own in or out transition runs.
		/// </summary>
		public bool IsInTransition
		{
			get { return transitionRunning && gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// True from ViewWillAppear until ViewDidDisappear.
		/// </summary>
		public bool IsShowing { get; internal set; }

		/// <summary>
		/// Goes back one screen: pops this screen from its navigation controller, unless that
		/// controller is in a transition.
		/// </summary>
		public virtual void Back()
		{
			if (NavigationController == null || NavigationController.IsInTransition)
			{
				return;
			}
			NavigationController.PopViewController(true);
		}

		public virtual void ViewWillAppear(bool animated)
		{
		}

		public virtual void ViewDidAppear(bool animated)
		{
		}

		public virtual void ViewWillDisappear(bool animated)
		{
		}

		public virtual void ViewDidDisappear(bool animated)
		{
		}

		/// <summary>
		/// Plays the in effects. Returns the running transition, or null when it finished at once
		/// (not animated, or the object is inactive).
		/// </summary>
		public Coroutine StartTransitionIn(bool animated = true)
		{
			return StartTransition(true, animated);
		}

		/// <summary>
		/// Plays the out effects, or the in effects backward when there are none.
		/// </summary>
		public Coroutine StartTransitionOut(bool animated = true)
		{
			return StartTransition(false, animated);
		}

		private Coroutine StartTransition(bool transitionIn, bool animated)
		{
			if (transitionRoutine != null)
			{
				StopCoroutine(transitionRoutine);
				transitionRoutine = null;
			}
			transitionRunning = false;
			if (!animated || !gameObject.activeInHierarchy)
			{
				FinishTransitionAtOnce(transitionIn);
				return null;
			}
			transitionRunning = true;
			Coroutine routine = StartCoroutine(TransitionRoutine(transitionIn));
			// A transition that needed no time has already ended.
			if (!transitionRunning)
			{
				return null;
			}
			transitionRoutine = routine;
			return routine;
		}

		private IEnumerator TransitionRoutine(bool transitionIn)
		{
			List<TSEffectsGroup> groups = TransitionGroups(transitionIn);
			bool forward = transitionIn || HasEffects(transitionOutEffects);
			if (groups.Count > 0)
			{
				for (int i = 0; i < groups.Count; i++)
				{
					groups[i].Play(forward);
				}
				while (AnyPlaying(groups))
				{
					yield return null;
				}
			}
			else if (transitionDuration > 0f)
			{
				CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
				float from = transitionIn ? 0f : 1f;
				float to = transitionIn ? 1f : 0f;
				float elapsed = 0f;
				while (elapsed < transitionDuration)
				{
					if (canvasGroup != null)
					{
						canvasGroup.alpha = Mathf.Lerp(from, to, elapsed / transitionDuration);
					}
					yield return null;
					elapsed += Time.unscaledDeltaTime;
				}
				if (canvasGroup != null)
				{
					canvasGroup.alpha = to;
				}
			}
			transitionRunning = false;
			transitionRoutine = null;
		}

		private void FinishTransitionAtOnce(bool transitionIn)
		{
			List<TSEffectsGroup> groups = TransitionGroups(transitionIn);
			bool forward = transitionIn || HasEffects(transitionOutEffects);
			for (int i = 0; i < groups.Count; i++)
			{
				groups[i].Play(forward, true);
			}
			if (groups.Count == 0)
			{
				CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
				if (canvasGroup != null)
				{
					canvasGroup.alpha = transitionIn ? 1f : 0f;
				}
			}
		}

		private List<TSEffectsGroup> TransitionGroups(bool transitionIn)
		{
			List<TSEffectsGroup> source = transitionIn || !HasEffects(transitionOutEffects) ? transitionInEffects : transitionOutEffects;
			List<TSEffectsGroup> groups = new List<TSEffectsGroup>();
			if (source != null)
			{
				for (int i = 0; i < source.Count; i++)
				{
					if (source[i] != null)
					{
						groups.Add(source[i]);
					}
				}
			}
			return groups;
		}

		private static bool HasEffects(List<TSEffectsGroup> groups)
		{
			if (groups == null)
			{
				return false;
			}
			for (int i = 0; i < groups.Count; i++)
			{
				if (groups[i] != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A looping group never ends, so only the others are waited for.
		/// </summary>
		private static bool AnyPlaying(List<TSEffectsGroup> groups)
		{
			for (int i = 0; i < groups.Count; i++)
			{
				if (groups[i] != null && groups[i].IsPlaying && !groups[i].IsLooping && groups[i].isActiveAndEnabled)
				{
					return true;
				}
			}
			return false;
		}
	}
}
