/*
 * Quest reward kinds DIAMONDS, GOLD and XP are 1 to 3, after None at 0.
 */
using UnityEngine;

public enum QuestRewardType
{
    None,
    DIAMONDS,
    GOLD,
    XP
}
