/*
 * Reasons a run ended: None is 0, and the other reasons follow as 1 to 3.
 */
using UnityEngine;


public enum GameOverReason
{
    None = 0,
    HitHead,
    BelowLevel,
    TimeUp
}
