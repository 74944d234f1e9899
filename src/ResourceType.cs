/// <summary>
/// Enum used to determine if Resources in a specific folder are public or ip-specific.
/// Public resources are always present where-as ip-specific folders are optional and create a new layer on Resources
/// </summary> 
public enum ResourceType
{
    /// <summary>
    /// Public resources, always loaded from the same folder
    /// </summary>
    SHARED,
    /// <summary>
    /// IP-Specific resources. Loaded from an override folder (optional for included IP Resource collections)
    /// if an override is present in the Resource folder we prevent loading of the original folder and only load from this override folder
    /// </summary>
    IP_SPECIFIC,
    /// <summary>
    /// this enum is to be used to define the location of the resource file path, otherwise you should be refering to the main Resources folder
    /// </summary>
    NONE
}
