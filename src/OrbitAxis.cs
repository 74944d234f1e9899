/// <summary>
/// Axis Enum
/// </summary>
public enum OrbitAxis
{
    /// <summary>
    /// X is 0, Y is 1 and Z is 2, matching the Vector3 component indices.
    /// </summary>
    X,
    Y,
    Z
}
