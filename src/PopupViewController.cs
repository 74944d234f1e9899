/*
 * Base controller for a generic popup. On Awake it copies the title, message and button labels
 * from its PopupData into the assigned Text fields. Each button callback closes the active popup
 * through the PopupController with the matching action type, and Back picks one of those
 * callbacks. Subclasses can override the callbacks, Awake and IsAllowedToShow.
 */
using TSGUI;
using UnityEngine;
using UnityEngine.UI;

public class PopupViewController : TSViewController
{
	[SerializeField] private PopupData popupData;
	[SerializeField] private Text titleText;
	[SerializeField] private Text messageText;
	[SerializeField] private Text yesText;
	[SerializeField] private Text noText;
	[SerializeField] private Text closeText;

	#region Properties

	private PopupController PopupController
	{
		get { return SingleSceneSingleton<PopupController>.Instance; }
	}

	#endregion Properties

	protected virtual void Awake()
    {
        // A label is overwritten only when it is assigned and the data has non-empty text, so the
        // prefab's own text stays otherwise.
        if (titleText != null && !string.IsNullOrEmpty(popupData.title))
        {
            titleText.text = popupData.title;
        }

        if (messageText != null && !string.IsNullOrEmpty(popupData.message))
        {
            messageText.text = popupData.message;
        }

        if (yesText != null && !string.IsNullOrEmpty(popupData.yesMessage))
        {
            yesText.text = popupData.yesMessage;
        }

        if (noText != null && !string.IsNullOrEmpty(popupData.noMessage))
        {
            noText.text = popupData.noMessage;
        }

        if (closeText != null && !string.IsNullOrEmpty(popupData.closeMessage))
        {
            closeText.text = popupData.closeMessage;
        }
    }

	#region UI Callbacks

	public virtual void OnYes()
	{
		PopupController.CloseActivePopup(true, PopupActionType.Yes);
	}

	public virtual void OnNo()
	{
		PopupController.CloseActivePopup(true, PopupActionType.No);
	}

	public virtual void OnClose()
	{
		PopupController.CloseActivePopup(true, PopupActionType.Close);
	}

	public virtual void OnExtraAction()
	{
		PopupController.CloseActivePopup(true, PopupActionType.ExtraAction1);
	}

	#endregion UI Callbacks

	/// <summary>
	/// Ignored during a transition. Otherwise it chooses by which labels exist, preferring close,
	/// then no, then yes; for example, a popup with yes and no labels but no close label answers
	/// Back as No. With no labels at all, it closes.
	/// </summary>
	public override void Back()
	{
		if (IsInTransition)
		{
			return;
		}

		if (closeText != null)
		{
			OnClose();
		}
		else if (noText != null)
		{
			OnNo();
		}
		else if (yesText != null)
		{
			OnYes();
		}
		else
		{
			OnClose();
		}
	}

	#region Delegates

	/// <summary>
	/// Defaults to allowing the popup; subclasses override this to block it.
	/// </summary>
	public virtual bool IsAllowedToShow
	{
		get { return true; }
	}

	#endregion Delegates
}
