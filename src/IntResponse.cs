/*
 * A serializable response body holding a single integer.
 */
using UnityEngine;

[System.Serializable]
public class IntResponse
{

    public int data;
}
