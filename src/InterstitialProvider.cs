/*
 * Interstitial ad providers; None is 0, so an unset field reads as None.
 */
using UnityEngine;


public enum InterstitialProvider
{
    None = 0,
    AdMob,
    Chartboost
}
