/*
 * Thin wrappers over Unity's Resources loading calls. Each prefixes the path with the folder that
 * GetDirectoryPath returns for the ResourceType, so callers pass only the path inside that folder.
 * As with Resources, a missing asset yields null rather than an exception.
 */
using UnityEngine;

public static class URResources
{
    public static UnityEngine.Object Load(ResourceType type, string path)
    {
        // The two strings are joined as they are, with no separator added, so one of them has to
        // supply any slash.
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.Load(modifiedPath);
    }

    public static T Load<T>(ResourceType type, string path) where T : UnityEngine.Object
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.Load<T>(modifiedPath);
    }

    public static UnityEngine.Object Load(ResourceType type, string path, System.Type systemTypeInstance)
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.Load(modifiedPath, systemTypeInstance);
    }

    public static ResourceRequest LoadAsync(ResourceType type, string path)
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.LoadAsync(modifiedPath);
    }

    public static ResourceRequest LoadAsync<T>(ResourceType type, string path) where T : UnityEngine.Object
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.LoadAsync<T>(modifiedPath);
    }

    public static ResourceRequest LoadAsync(ResourceType type, string path, System.Type objectType)
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.LoadAsync(modifiedPath, objectType);
    }

    public static T[] LoadAll<T>(ResourceType type, string path) where T : UnityEngine.Object
    {
        string modifiedPath = type.GetDirectoryPath() + path;
        return Resources.LoadAll<T>(modifiedPath);
    }
}
