using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the scene's popups one at a time. Popups asked for while one is up wait in a queue, in
/// the order asked; closing the popup on screen shows the next. Closing calls the callback that
/// belongs to how it was closed: Yes the yes callback, No the no callback, Close the cancel
/// callback and ExtraAction1 the extra one.
/// A popup is found by its identifier: a popup of the scene's list whose object carries that
/// name, else a prefab "Popups/identifier" in Resources, else a plain popup made on the spot.
/// </summary>
public class PopupController : SingleSceneSingleton<PopupController>
{
	/// <summary>
	/// One request to show a popup, with its callbacks.
	/// </summary>
	private class PopupRequest
	{
		public string identifier;
		public bool animated;
		public Action onYes;
		public Action onNo;
		public Action onCancel;
		public Action onExtraAction;
		public PopupViewController view;
		public bool closeRequested;
		public bool closeAnimated;
		public PopupActionType closeAction;
	}

	private const string PopupResourcesFolder = "Popups/";

	[SerializeField] private List<PopupViewController> popups = new List<PopupViewController>();
	[SerializeField] private Transform popupParent;

	private readonly List<PopupRequest> queuedPopups = new List<PopupRequest>();
	private readonly Dictionary<string, PopupViewController> createdPopups = new Dictionary<string, PopupViewController>();

	private PopupRequest activePopup;
	private bool isInvokingCallback;

	/// <summary>
	/// True from the moment a popup starts to show until it has closed.
	/// </summary>
	public bool IsShowingAnyPopup
	{
		get { return activePopup != null; }
	}

	protected override void Awake()
	{
		SetInstance(this);
		for (int i = 0; i < popups.Count; i++)
		{
			if (popups[i] != null)
			{
				popups[i].gameObject.SetActive(false);
			}
		}
	}

	#region Public functions

	/// <summary>
	/// Shows the popup, or queues it behind the one on screen.
	/// </summary>
	public void ShowNewPopup(string identifier, bool animated, Action onYes, Action onNo, Action onCancel, Action onExtraAction)
	{
		if (string.IsNullOrEmpty(identifier))
		{
			Debug.LogWarning("PopupController: a popup needs an identifier.");
			return;
		}
		PopupRequest request = new PopupRequest
		{
			identifier = identifier,
			animated = animated,
			onYes = onYes,
			onNo = onNo,
			onCancel = onCancel,
			onExtraAction = onExtraAction
		};
		queuedPopups.Add(request);
		if (GameController.debugMessagesActive)
		{
			Debug.Log("PopupController: popup \"" + identifier + "\" asked for (" + queuedPopups.Count + " waiting)");
		}
		if (activePopup == null && !isInvokingCallback)
		{
			ShowNextPopup();
		}
	}

	/// <summary>
	/// Closes the popup on screen, as closed with actionType.
	/// </summary>
	public void CloseActivePopup(bool animated, PopupActionType actionType)
	{
		if (activePopup == null || activePopup.closeRequested)
		{
			return;
		}
		activePopup.closeRequested = true;
		activePopup.closeAnimated = animated;
		activePopup.closeAction = actionType;
	}

	/// <summary>
	/// Takes the popup away: the waiting requests for it are dropped, and when it is on screen it
	/// is closed as closed with actionType.
	/// </summary>
	public void ClosePopup(string identifier, bool animated, PopupActionType actionType)
	{
		queuedPopups.RemoveAll(request => request.identifier == identifier);
		if (activePopup != null && activePopup.identifier == identifier)
		{
			CloseActivePopup(animated, actionType);
		}
	}

	/// <summary>
	/// Drops every waiting popup and closes the one on screen; no callback is called.
	/// </summary>
	public void CloseAllPopups(bool animated)
	{
		queuedPopups.Clear();
		CloseActivePopup(animated, PopupActionType.None);
	}

	#endregion Public functions

	private void ShowNextPopup()
	{
		while (activePopup == null && queuedPopups.Count > 0)
		{
			PopupRequest request = queuedPopups[0];
			queuedPopups.RemoveAt(0);
			request.view = FindPopupView(request.identifier);
			if (request.view == null)
			{
				Debug.LogWarning("PopupController: no popup \"" + request.identifier + "\".");
				continue;
			}
			if (!request.view.IsAllowedToShow)
			{
				// A popup that may not show counts as closed at once.
				InvokeCallback(request, PopupActionType.Close);
				continue;
			}
			activePopup = request;
			if (isActiveAndEnabled)
			{
				StartCoroutine(PopupRoutine(request));
			}
			else
			{
				Debug.LogWarning("PopupController: inactive, popup \"" + request.identifier + "\" cannot show.");
				activePopup = null;
			}
		}
	}

	/// <summary>
	/// Shows the popup, waits until it is asked to close, hides it, calls the callback and shows
	/// the next one.
	/// </summary>
	private IEnumerator PopupRoutine(PopupRequest request)
	{
		PopupViewController view = request.view;
		view.gameObject.SetActive(true);
		view.IsShowing = true;
		view.ViewWillAppear(request.animated);
		view.StartTransitionIn(request.animated);
		yield return null;
		while (view.IsInTransition)
		{
			yield return null;
		}
		view.ViewDidAppear(request.animated);
		while (!request.closeRequested)
		{
			yield return null;
		}
		view.ViewWillDisappear(request.closeAnimated);
		view.StartTransitionOut(request.closeAnimated);
		while (view.IsInTransition)
		{
			yield return null;
		}
		view.IsShowing = false;
		view.gameObject.SetActive(false);
		view.ViewDidDisappear(request.closeAnimated);
		if (GameController.debugMessagesActive)
		{
			Debug.Log("PopupController: popup \"" + request.identifier + "\" closed with " + request.closeAction);
		}
		activePopup = null;
		InvokeCallback(request, request.closeAction);
		ShowNextPopup();
	}

	/// <summary>
	/// Popups asked for from a callback wait behind those already waiting.
	/// </summary>
	private void InvokeCallback(PopupRequest request, PopupActionType actionType)
	{
		Action callback = null;
		switch (actionType)
		{
		case PopupActionType.Yes:
			callback = request.onYes;
			break;
		case PopupActionType.No:
			callback = request.onNo;
			break;
		case PopupActionType.Close:
			callback = request.onCancel;
			break;
		case PopupActionType.ExtraAction1:
			callback = request.onExtraAction;
			break;
		}
		if (callback == null)
		{
			return;
		}
		isInvokingCallback = true;
		try
		{
			callback();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		finally
		{
			isInvokingCallback = false;
		}
	}

	private PopupViewController FindPopupView(string identifier)
	{
		for (int i = 0; i < popups.Count; i++)
		{
			if (popups[i] != null && popups[i].name == identifier)
			{
				return popups[i];
			}
		}
		PopupViewController view;
		if (createdPopups.TryGetValue(identifier, out view) && view != null)
		{
			return view;
		}
		Transform parent = popupParent != null ? popupParent : transform;
		GameObject prefab = Resources.Load<GameObject>(PopupResourcesFolder + identifier);
		if (prefab != null)
		{
			GameObject instance = Instantiate(prefab, parent);
			instance.name = identifier;
			instance.SetActive(false);
			view = instance.GetComponent<PopupViewController>();
		}
		if (view == null)
		{
			// A plain popup without texts; its buttons and Back close it like any other.
			GameObject plain = new GameObject(identifier);
			plain.transform.SetParent(parent, false);
			view = plain.AddComponent<PopupViewController>();
			plain.SetActive(false);
		}
		createdPopups[identifier] = view;
		return view;
	}
}
