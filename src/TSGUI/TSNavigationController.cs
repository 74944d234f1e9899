using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TSGUI
{
	/// <summary>
	/// A stack of screens of which only the top one is shown: its GameObject is active, the others'
	/// are not. Each change runs as one transition over engine time (at least one frame): the old
	/// top gets ViewWillDisappear, the new top is activated and gets ViewWillAppear, both play
	/// their transitions, then the old top is deactivated and gets ViewDidDisappear, and the new
	/// one gets ViewDidAppear. A change asked for while a transition runs waits its turn when
	/// allowTransitionQueueing is set, and is refused otherwise.
	/// Another navigation controller can be pushed on top (PushNavigationController); its top
	/// screen is then the TopViewController, and popping its last screen removes it again.
	/// </summary>
	public class TSNavigationController : MonoBehaviour
	{
		/// <summary>
		/// Tracks one asked-for change until its transition has finished.
		/// </summary>
		private class NavigationOperation
		{
			public bool done;
		}

		/// <summary>
		/// Shown when the controller starts; it stays at the bottom of the stack.
		/// </summary>
		[SerializeField] private TSViewController rootViewController;

		/// <summary>
		/// While set, a change asked for during a transition is queued instead of refused.
		/// </summary>
		public bool allowTransitionQueueing;

		private readonly List<TSViewController> stack = new List<TSViewController>();
		private readonly Queue<Action> pendingOperations = new Queue<Action>();

		private TSNavigationController parentNavigationController;
		private TSNavigationController childNavigationController;
		private bool hidParentTop;
		private bool isTransitioning;
		private bool processingPending;

		/// <summary>
		/// The top screen of this controller's own stack.
		/// </summary>
		public TSViewController LocalTopViewController
		{
			get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
		}

		/// <summary>
		/// The screen on top: that of a navigation controller pushed on this one, else the local top.
		/// </summary>
		public TSViewController TopViewController
		{
			get
			{
				if (childNavigationController != null)
				{
					TSViewController childTop = childNavigationController.TopViewController;
					if (childTop != null)
					{
						return childTop;
					}
				}
				return LocalTopViewController;
			}
		}

		public bool IsInTransition
		{
			get { return isTransitioning || (childNavigationController != null && childNavigationController.IsInTransition); }
		}

		private void Start()
		{
			if (rootViewController != null && !stack.Contains(rootViewController))
			{
				PushViewController(rootViewController, false);
			}
		}

		#region Public functions

		/// <summary>
		/// Puts viewController on top and shows it. Returns what a coroutine can wait on until the
		/// screen has appeared; null when the push was refused or there is nothing to wait for.
		/// </summary>
		public Coroutine PushViewController(TSViewController viewController, bool animated = true)
		{
			if (viewController == null)
			{
				Debug.LogWarning("TSNavigationController " + name + ": cannot push an empty view controller.");
				return null;
			}
			return Schedule("push " + viewController.name, () => BeginPush(viewController, animated));
		}

		/// <summary>
		/// Removes the top screen and shows the one below it. The last screen of a navigation
		/// controller pushed on another one pops that controller; otherwise the root screen is
		/// never popped.
		/// </summary>
		public Coroutine PopViewController(bool animated = true)
		{
			return Schedule("pop", () => BeginPop(animated));
		}

		/// <summary>
		/// Replaces the top screen by viewController in one transition.
		/// </summary>
		public Coroutine PopAndPushViewController(TSViewController viewController, bool animated = true)
		{
			if (viewController == null)
			{
				Debug.LogWarning("TSNavigationController " + name + ": cannot push an empty view controller.");
				return null;
			}
			return Schedule("pop and push " + viewController.name, () => BeginPopAndPush(viewController, animated));
		}

		/// <summary>
		/// Removes every screen above the bottom one and shows that one.
		/// </summary>
		public Coroutine PopToRootViewController(bool animated = true)
		{
			return Schedule("pop to root", () => BeginPopToRoot(animated));
		}

		/// <summary>
		/// Puts another navigation controller on top of this one and shows its top screen (its
		/// root when it has no screens yet). With hidePrevious, this controller's top screen
		/// disappears under it; otherwise it stays shown below.
		/// </summary>
		public Coroutine PushNavigationController(TSNavigationController navigationController, bool animated, bool hidePrevious)
		{
			if (navigationController == null || navigationController == this)
			{
				Debug.LogWarning("TSNavigationController " + name + ": cannot push that navigation controller.");
				return null;
			}
			return Schedule("push navigation controller " + navigationController.name, () => BeginPushNavigation(navigationController, animated, hidePrevious));
		}

		/// <summary>
		/// Removes this navigation controller from the one it was pushed on, and shows that one's
		/// top screen again.
		/// </summary>
		public Coroutine PopNavigationController(bool animated = true)
		{
			TSNavigationController parent = parentNavigationController;
			if (parent == null)
			{
				Debug.LogWarning("TSNavigationController " + name + ": it was not pushed on another navigation controller.");
				return null;
			}
			return parent.Schedule("pop navigation controller " + name, () => parent.BeginPopNavigation(this, animated));
		}

		#endregion Public functions

		#region Scheduling

		/// <summary>
		/// Runs the change now, queues it during a transition when allowed, or refuses it. The
		/// change is worked out when it runs, so a queued one sees the stack as it is by then.
		/// </summary>
		private Coroutine Schedule(string description, Func<NavigationOperation, IEnumerator> begin)
		{
			NavigationOperation operation = new NavigationOperation();
			if (IsInTransition)
			{
				if (!allowTransitionQueueing)
				{
					Debug.LogWarning("TSNavigationController " + name + ": " + description + " refused, a transition is running.");
					return null;
				}
				pendingOperations.Enqueue(() => Execute(operation, begin));
				return WaitFor(operation);
			}
			Execute(operation, begin);
			return operation.done ? null : WaitFor(operation);
		}

		private Coroutine Schedule(string description, Func<IEnumerator> begin)
		{
			return Schedule(description, operation => Track(begin(), operation));
		}

		private void Execute(NavigationOperation operation, Func<NavigationOperation, IEnumerator> begin)
		{
			IEnumerator routine = begin(operation);
			if (routine == null)
			{
				operation.done = true;
				return;
			}
			if (isActiveAndEnabled)
			{
				StartCoroutine(routine);
				return;
			}
			// An inactive controller cannot run coroutines: the change is made at once.
			while (routine.MoveNext())
			{
			}
		}

		/// <summary>
		/// Marks the operation done when the transition routine ends; null stays null (nothing to do).
		/// </summary>
		private IEnumerator Track(IEnumerator routine, NavigationOperation operation)
		{
			if (routine == null)
			{
				return null;
			}
			return TrackRoutine(routine, operation);
		}

		private IEnumerator TrackRoutine(IEnumerator routine, NavigationOperation operation)
		{
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
			operation.done = true;
			ProcessPendingOperations();
		}

		/// <summary>
		/// Runs the transition routine, then the changes queued on this controller meanwhile.
		/// </summary>
		private IEnumerator ThenProcessPending(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
			ProcessPendingOperations();
		}

		private Coroutine WaitFor(NavigationOperation operation)
		{
			if (!isActiveAndEnabled)
			{
				return null;
			}
			return StartCoroutine(WaitRoutine(operation));
		}

		private static IEnumerator WaitRoutine(NavigationOperation operation)
		{
			while (!operation.done)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Runs queued changes, in the order asked, while no transition runs; then lets the
		/// controller this one was pushed on do the same.
		/// </summary>
		private void ProcessPendingOperations()
		{
			if (!processingPending)
			{
				processingPending = true;
				while (!IsInTransition && pendingOperations.Count > 0)
				{
					pendingOperations.Dequeue()();
				}
				processingPending = false;
			}
			if (parentNavigationController != null)
			{
				parentNavigationController.ProcessPendingOperations();
			}
		}

		#endregion Scheduling

		#region Changes

		private IEnumerator BeginPush(TSViewController viewController, bool animated)
		{
			if (viewController == LocalTopViewController && childNavigationController == null)
			{
				return null;
			}
			if (stack.Contains(viewController))
			{
				Debug.LogWarning("TSNavigationController " + name + ": " + viewController.name + " is already on the stack.");
				return null;
			}
			// A push that comes before the controller started keeps the root at the bottom.
			if (rootViewController != null && viewController != rootViewController && !stack.Contains(rootViewController))
			{
				rootViewController.NavigationController = this;
				stack.Add(rootViewController);
			}
			TSViewController from = DetachChildForChange();
			if (from == null)
			{
				from = VisibleLocalTop();
			}
			stack.Add(viewController);
			return Transition(from, viewController, this, animated);
		}

		private IEnumerator BeginPop(bool animated)
		{
			if (childNavigationController != null)
			{
				TSNavigationController child = childNavigationController;
				return BeginPopNavigation(child, animated);
			}
			TSViewController top = LocalTopViewController;
			if (top == null)
			{
				return null;
			}
			if (stack.Count == 1 && parentNavigationController != null)
			{
				// The last screen of a pushed navigation controller leaves together with it; the
				// controller it was pushed on then runs the changes queued on it meanwhile.
				TSNavigationController parent = parentNavigationController;
				IEnumerator popNavigation = parent.BeginPopNavigation(this, animated);
				return popNavigation == null ? null : parent.ThenProcessPending(popNavigation);
			}
			if (top == rootViewController)
			{
				Debug.Log("TSNavigationController " + name + ": the root view controller is not popped.");
				return null;
			}
			stack.RemoveAt(stack.Count - 1);
			return Transition(top, LocalTopViewController, this, animated);
		}

		private IEnumerator BeginPopAndPush(TSViewController viewController, bool animated)
		{
			TSViewController from = DetachChildForChange();
			TSViewController top = LocalTopViewController;
			if (from == null)
			{
				from = top;
			}
			if (top != null && top != rootViewController)
			{
				stack.RemoveAt(stack.Count - 1);
			}
			if (viewController == LocalTopViewController)
			{
				return Transition(from, viewController, this, animated);
			}
			if (stack.Contains(viewController))
			{
				Debug.LogWarning("TSNavigationController " + name + ": " + viewController.name + " is already on the stack.");
				return null;
			}
			stack.Add(viewController);
			return Transition(from, viewController, this, animated);
		}

		private IEnumerator BeginPopToRoot(bool animated)
		{
			TSViewController from = DetachChildForChange();
			if (stack.Count == 0)
			{
				return null;
			}
			if (from == null)
			{
				from = LocalTopViewController;
			}
			for (int i = stack.Count - 1; i >= 1; i--)
			{
				TSViewController removed = stack[i];
				stack.RemoveAt(i);
				if (removed != from && removed != null)
				{
					removed.IsShowing = false;
					removed.gameObject.SetActive(false);
				}
			}
			TSViewController bottom = stack[0];
			if (from == bottom)
			{
				return null;
			}
			return Transition(from, bottom, this, animated);
		}

		private IEnumerator BeginPushNavigation(TSNavigationController navigationController, bool animated, bool hidePrevious)
		{
			if (childNavigationController == navigationController)
			{
				return null;
			}
			TSViewController from = DetachChildForChange();
			if (from == null && hidePrevious)
			{
				from = LocalTopViewController;
			}
			childNavigationController = navigationController;
			navigationController.parentNavigationController = this;
			navigationController.hidParentTop = hidePrevious;
			navigationController.gameObject.SetActive(true);
			if (navigationController.stack.Count == 0 && navigationController.rootViewController != null)
			{
				navigationController.stack.Add(navigationController.rootViewController);
			}
			return Transition(from, navigationController.LocalTopViewController, navigationController, animated);
		}

		private IEnumerator BeginPopNavigation(TSNavigationController navigationController, bool animated)
		{
			if (childNavigationController != navigationController)
			{
				return null;
			}
			TSViewController from = navigationController.TopViewController;
			TSViewController to = navigationController.hidParentTop ? LocalTopViewController : null;
			childNavigationController = null;
			navigationController.parentNavigationController = null;
			return Transition(from, to, this, animated);
		}

		/// <summary>
		/// When a navigation controller is pushed on this one, a change of this stack removes it:
		/// returns its visible screen (to disappear), or null when there is none.
		/// </summary>
		private TSViewController DetachChildForChange()
		{
			if (childNavigationController == null)
			{
				return null;
			}
			TSNavigationController child = childNavigationController;
			TSViewController childTop = child.TopViewController;
			childNavigationController = null;
			child.parentNavigationController = null;
			if (!child.hidParentTop)
			{
				// This stack's top stayed shown under the child; it disappears with the change.
				TSViewController localTop = LocalTopViewController;
				if (localTop != null && localTop != childTop && localTop.IsShowing)
				{
					localTop.ViewWillDisappear(false);
					localTop.IsShowing = false;
					localTop.gameObject.SetActive(false);
					localTop.ViewDidDisappear(false);
				}
			}
			return childTop;
		}

		/// <summary>
		/// The local top when it is shown (a fresh controller shows nothing yet).
		/// </summary>
		private TSViewController VisibleLocalTop()
		{
			TSViewController top = LocalTopViewController;
			return top != null && top.IsShowing ? top : null;
		}

		/// <summary>
		/// Hides from and shows to, raising their events in order. Either may be null.
		/// </summary>
		private IEnumerator Transition(TSViewController from, TSViewController to, TSNavigationController toOwner, bool animated)
		{
			if (from == to)
			{
				from = null;
			}
			isTransitioning = true;
			bool canAnimate = animated && isActiveAndEnabled;
			if (from != null)
			{
				from.ViewWillDisappear(animated);
			}
			if (to != null)
			{
				to.NavigationController = toOwner;
				to.gameObject.SetActive(true);
				to.IsShowing = true;
				to.ViewWillAppear(animated);
			}
			if (from != null)
			{
				from.StartTransitionOut(canAnimate);
			}
			if (to != null)
			{
				to.StartTransitionIn(canAnimate);
			}
			// A change always takes at least one frame, so its Did events come after the call that
			// asked for it has returned.
			yield return null;
			while ((from != null && from.IsInTransition) || (to != null && to.IsInTransition))
			{
				yield return null;
			}
			if (from != null)
			{
				from.IsShowing = false;
				from.gameObject.SetActive(false);
			}
			isTransitioning = false;
			if (from != null)
			{
				from.ViewDidDisappear(animated);
			}
			if (to != null)
			{
				to.ViewDidAppear(animated);
			}
		}

		#endregion Changes
	}
}
