/*
 * Describes the track at one segment boundary. Its type picks which segment mesh joins two knots,
 * and the track builder blends its color, visual speed and acceleration across vertices.
 */
using UnityEngine;

[System.Serializable]
public class TrackSegmentKnot
{
    /// <summary>
    /// Row width of the segment table: TrackSegmentSet.GetSegment multiplies the start type by this
    /// value.
    /// </summary>
    public const int typeCount = 4;
    public float Speed;
    public float Acceleration;
    public KnotType Type = KnotType.Open;

    public static Color Gray4 = new Color(.5F, .5F, .5F, .5F);
    public Color Color = Gray4; 

    public static TrackSegmentKnot Default = new TrackSegmentKnot(KnotType.Open, Gray4, 0f);

    public TrackSegmentKnot(KnotType type, Color color, float speed)
    {
        Type = type;
        Color = color;
        Speed = speed;
        // The three-argument form reuses speed as the acceleration.
        Acceleration = speed;
    }

    public TrackSegmentKnot(KnotType type, Color color, float speed, float acceleration)
    {
        Type = type;
        Color = color;
        Speed = speed;
        Acceleration = acceleration;
    }

    /// <summary>
    /// Returns a separate instance, so a caller can change its Type without touching the knot
    /// stored in a list.
    /// </summary>
    public TrackSegmentKnot Copy()
    {
        return new TrackSegmentKnot(Type, Color, Speed, Acceleration);
    }
}
