/*
 * Quest lengths SHORT, MEDIUM and LONG are 1 to 3, after None at 0.
 */
using UnityEngine;

public enum QuestDuration
{
    None,
    SHORT,
    MEDIUM,
    LONG
}
