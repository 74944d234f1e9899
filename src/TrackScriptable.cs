/*
 * An asset created from the editor's asset menu that stores a level as an offset, an orientation
 * and a list of piece data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/Level", fileName = "Level")]
public class TrackScriptable : ScriptableObject
{
    public Vector3 Offset;
    public Vector3 Orientation;
    public List<PieceData> Blocks;
}
