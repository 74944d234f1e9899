/*
 * Names stages from Off through the popup wait and fade steps to Done, valued 0 to 8 in declared
 * order.
 */
using UnityEngine;


public enum LoadSceneShowingState
{
    Off, 
    Started, 
    PopupWaitBeforeShow, 
    PopupFadingIn, 
    PopupShowing, 
    PopupDoneShowing, 
    PopupFadingOut, 
    WaitAfterPopupReady, 
    Done 
}
