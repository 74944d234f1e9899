/*
 * Popup button outcomes, with None at 0 and ExtraAction1 last at 4.
 */
using UnityEngine;


public enum PopupActionType
{
    None,
    Close,
    Yes,
    No,
    ExtraAction1
}
