/*
 * Chest tiers BRONZE to PLATINUM are numbered 1 to 4, with None at 0 as the default.
 */
using UnityEngine;

public enum DailyQuestGrandPrizeChestType
{
    None = 0,
    BRONZE  = 1,
    SILVER  = 2,
    GOLD    = 3,
    PLATINUM= 4
}
