/*
 * Popup event kinds: None is 0, then the instant-buy and preview popups.
 */
using UnityEngine;

public enum PopupEventType
{
    None,
    InstantBuyPopup,
    PreviewPopup
}
