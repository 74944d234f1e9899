/*
 * Promotion kinds are numbered explicitly 0 to 8, with Unkown at 0 as the default.
 */
using UnityEngine;


public enum PromoType
{
    Unkown = 0,
    AnimatedPack = 1,
    Rate = 2,
    MyDolphinShow = 3,
    DailychallengePromo = 4,
    ThrillRushPromo = 5,
    UphillRush = 6,
    UphillRushUSA = 7,
    LevelEditor = 8
}
