/*
 * Selectable data kinds: Ride is 0 and so the default, and Character is 1.
 */
using UnityEngine;

public enum DataSelectableType
{
    Ride,
    Character,
    
}
