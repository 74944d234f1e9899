/*
 * Ad formats: None is 0, then RewardVideo and Interstitial at 1 and 2.
 */
using UnityEngine;

public enum adType
{
    None,
    RewardVideo,
    Interstitial
}
