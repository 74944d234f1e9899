/*
 * Ride collider sizes: Default is 0, ahead of NORMAL, LARGE and XLARGE at 1 to 3.
 */
using UnityEngine;


public enum RideColliderType
{
    Default,
    NORMAL,
    LARGE,
    XLARGE
}
