/*
 * An asset that groups render materials with a table of segments keyed by their start and end knot
 * types. GetSegment flattens that pair of types into one array index.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Uphill Rush/Track Segment Set", fileName = "Track Segment Set")]
public class TrackSegmentSet : ScriptableObject
{
    public static Mesh EmptyMesh;
    public string          Name;
    public Material[]      Materials;
    public TrackSegment[]  Segments;
    public float           SegmentLength = 2.5F;

    public void OnEnable()
    {
        EmptyMesh = new Mesh();
    }

    public TrackSegment GetSegment(KnotType start, KnotType end)
    {
        // For example, start value 1 and end value 2 give 2 + 1 * 4 = 6.
        int index = (int)end + (int)start * TrackSegmentKnot.typeCount;
        if (Segments[index] != null)
        {
            return Segments[index];
        }
        return null;
    }
}
