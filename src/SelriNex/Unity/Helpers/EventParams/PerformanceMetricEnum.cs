namespace SelriNex.Unity.Helpers.EventParams
{
    /// <summary>
    /// This enum contains all possible values for a performance metric field in an event. Please update the list in this file
    /// and always define extra fields in this file.
    /// </summary>
    public enum PerformanceMetricEnum
    {
        /// <summary>
        /// Memory is 0 and the values follow declaration order, so new metrics go at the end.
        /// </summary>
        Memory,
        CPU,
        GPU,
        FPS,
        BatteryUsage,
        NetworkTrafficSent,
        NetworkTrafficReceived
    }
}
