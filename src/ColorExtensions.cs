/*
 * Converts a Color, or each element of a Color array, into a Vector4 in r, g, b, a order. An empty
 * array gives an empty result.
 */
using UnityEngine;

public static class ColorExtensions {
    public static Vector4 ToVector (this Color c)
    {
        return new Vector4(c.r, c.g, c.b, c.a);
    }

    public static Vector4[] ToVector (this Color[] c)
    {
        Vector4[] v = new Vector4[c.Length];
        for (int i = 0; i < c.Length; i++)
        {
            v[i] = c[i].ToVector();
        }

        return v;
    }
}
