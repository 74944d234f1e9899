/*
 * What is being selected: None is 0, then Character, Ride and IAPPack.
 */
using UnityEngine;

public enum SelectionType
{
    None,
    Character,
    Ride,
    IAPPack
}
