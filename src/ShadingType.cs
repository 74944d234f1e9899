/*
 * Shading styles; the Christmas member carries the label XMAS rather than its own name.
 */
using UnityEngine;

public enum ShadingType
{
    [Identifier ("Default")]        Default, 
    [Identifier ("Neon")] 		    NEON,
    [Identifier ("XMAS")] 		    Christmas
}
