/*
 * VIP variants; UNKNOWN is -1, so default(VIPVersion) is ALL_RIDES_CHARACTERS, not UNKNOWN.
 */
using UnityEngine;


public enum VIPVersion
{
    UNKNOWN = -1,
    ALL_RIDES_CHARACTERS = 0,
    IAP_RIDES_AND_WORLDS = 1,
    VIP_CHARACTER_AND_RIDES = 2
}
