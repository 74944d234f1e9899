/*
 * Holds ghost data as a JSON string in one serializable field.
 */
using System;

[Serializable]
public class GhostResponse
{
    public string JSONGhostData;
}
