/*
 * Game variants are numbered implicitly from Original at 0 to CHN at 7.
 */
using UnityEngine;

public enum GameType
{
    Original,
    USA,
    ThrillRush,
    REGULAR,
    PRO,
    OG,
    MULTIVERSE,
    CHN
}
