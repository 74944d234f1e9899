using UnityEngine;

/// <summary>
/// A central message log functionality for plugins.
/// </summary>
public class DaltavikLogging
{
    // ***** Methods ***** //
    public static void Log(string message)
    {
    }

    /// <summary>
    /// Log, Warn, Error and Assert all discard their input, and Assert never checks the condition.
    /// </summary>
    public static void Warn(string message)
    {
    }

    public static void Error(string message)
    {
    }

    public static void Assert(bool condition, string message)
    {
    }
}
