/*
 * Lists quest goal kinds numbered implicitly from None at 0, so adding a member mid-list shifts
 * every later value, such as STARS, which is now 3.
 */
using UnityEngine;

public enum QuestType
{
    None,
    RACES,
    RANK,
    STARS,
    BRONZESTARS,
    SILVERSTARS,
    GOLDSTARS,
    RECORDS,
    STUNTS,
    FRONTFLIPS,
    BACKFLIPS,
    GOLD,
    DIAMONDS,
    BUMP,
    MULTIPLIERS,
    BEACHBALL,
    RIDE,
    CHARACTER,
    WORLDLEVEL,
    TARGETLEVEL,
    LEVELS,
    DC,
    DCWIN,
    MATCHCHECKPOINTS,
    DCDISTANCE,
    CHECKPOINT,
    SIGNS,
    PLANKS,
    XP,
    AIRTIME,
    RELATIVE_LOCKED_LEVEL
}
