/*
 * Where track files live; InternalFolder is 0 and so the default.
 */
using UnityEngine;


public enum TrackFileLocation
{
    InternalFolder,
    LocalFolder
}
