/*
 * Eight directions are numbered 1 to 8, with None at 0 as the default.
 */
using UnityEngine;

public enum Direction
{
    None = 0,
    Up = 1,
    Down = 2,
    Left = 3,
    Right = 4,
    UpperLeft = 5,
    BottomLeft = 6,
    UpperRight = 7,
    BottomRight = 8,
}
