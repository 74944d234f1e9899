/*
 * Names strength upgrade levels 0 to 20 as short values, each labelled Level N, with None at 0.
 */
using UnityEngine;


public enum StrengthUpgradeIdentifier : short
{
    /// <summary>
    /// A level number maps straight to its member, so (StrengthUpgradeIdentifier)12 is Level12,
    /// while 25 casts to an unnamed value.
    /// </summary>
    [Identifier ("None")]   None = 0,
    [Identifier ("Level 1")]   Level1 = 1,
    [Identifier ("Level 2")]   Level2 = 2,
    [Identifier ("Level 3")]   Level3 = 3,
    [Identifier ("Level 4")]   Level4 = 4,
    [Identifier ("Level 5")]   Level5 = 5,
    [Identifier ("Level 6")]   Level6 = 6,
    [Identifier ("Level 7")]   Level7 = 7,
    [Identifier ("Level 8")]   Level8 = 8,
    [Identifier ("Level 9")]   Level9 = 9,
    [Identifier ("Level 10")]   Level10 = 10,
    [Identifier ("Level 11")]   Level11 = 11,
    [Identifier ("Level 12")]   Level12 = 12,
    [Identifier ("Level 13")]   Level13 = 13,
    [Identifier ("Level 14")]   Level14 = 14,
    [Identifier ("Level 15")]   Level15 = 15,
    [Identifier ("Level 16")]   Level16 = 16,
    [Identifier ("Level 17")]   Level17 = 17,
    [Identifier ("Level 18")]   Level18 = 18,
    [Identifier ("Level 19")]   Level19 = 19,
    [Identifier ("Level 20")]   Level20 = 20
}
