/*
 * Nine anchors in row order, so value / 3 gives the row and value % 3 the column; for example,
 * Right is 5, which gives row 1, column 2.
 */
using UnityEngine;


public enum PivotEnum
{
    TopLeft, 
    Top, 
    TopRight, 
    Left, 
    Center, 
    Right, 
    BottomLeft, 
    Bottom, 
    BottomRight
}
