/*
 * Maps each ResourceType to its resources folder prefix, ending in a slash so that a file name can
 * be appended.
 */
using System;

public static class ResourceTypeExtensions
{
    public static string GetDirectoryPath(this ResourceType type)
    {
        switch (type)
        {
            case ResourceType.SHARED:
                return "CommonResources/";

            case ResourceType.IP_SPECIFIC:
                return "IPSpecific/";

            case ResourceType.NONE:
                return string.Empty;

            default:
                // Any value not listed above throws rather than yielding a path.
                throw new ArgumentException(String.Format("Trying to GetDirectoryPath with invalid ResourceType {0}", type));
        }
    }
}
