/*
 * Converts between PivotEnum values and 2D vectors whose components are -1, 0 or 1. In these
 * vectors, y = -1 means top and y = 1 means bottom. The two methods are inverses over those nine
 * grid points.
 */
using UnityEngine;

public class PivotEnumUtil
{
    /// <summary>
    /// Uses exact float equality, so only exact grid values match. For example, (0.999, -1) does
    /// not count as TopRight.
    /// </summary>
    public static PivotEnum PivotToEnum(Vector2 pivot)
    {
        if ((pivot.x == -1) && (pivot.y == -1))         // Top Left
        {
            return PivotEnum.TopLeft;
        }
        if ((pivot.x == 0) && (pivot.y == -1))         // Top
        {
            return PivotEnum.Top;
        }
        if ((pivot.x == 1) && (pivot.y == -1))         // Top Right
        {
            return PivotEnum.TopRight;
        }
        if ((pivot.x == -1) && (pivot.y == 0))         // Left
        {
            return PivotEnum.Left;
        }
        if ((pivot.x == 0) && (pivot.y == 0))         // Center
        {
            return PivotEnum.Center;
        }
        if ((pivot.x == 1) && (pivot.y == 0))         // Right
        {
            return PivotEnum.Right;
        }
        if ((pivot.x == -1) && (pivot.y == 1))         // Bottom Left
        {
            return PivotEnum.BottomLeft;
        }
        if ((pivot.x == 0) && (pivot.y == 1))         // Bottom
        {
            return PivotEnum.Bottom;
        }
        if ((pivot.x == 1) && (pivot.y == 1))         // Bottom Right
        {
            return PivotEnum.BottomRight;
        }
        // Any vector off the nine grid points falls back to Center, for example (0.5, -1) or (2,
        // 2).
        return PivotEnum.Center;
    }

    /// <summary>
    /// Inverse of PivotToEnum: EnumToPivot(PivotToEnum(v)) returns v for each of the nine grid
    /// vectors.
    /// </summary>
    public static Vector2 EnumToPivot(PivotEnum enumeration)
    {
        switch (enumeration)
        {
            case PivotEnum.TopLeft:
                return new Vector2(-1, -1);
            case PivotEnum.Top:
                return new Vector2(0, -1);
            case PivotEnum.TopRight:
                return new Vector2(1, -1);
            case PivotEnum.Left:
                return new Vector2(-1, 0);
            case PivotEnum.Center:
                return new Vector2(0, 0);
            case PivotEnum.Right:
                return new Vector2(1, 0);
            case PivotEnum.BottomLeft:
                return new Vector2(-1, 1);
            case PivotEnum.Bottom:
                return new Vector2(0, 1);
            case PivotEnum.BottomRight:
                return new Vector2(1, 1);
            // A value outside the listed enum members maps to (0, 0), the same vector as Center.
            default:
                return Vector2.zero;
        }
    }
}
