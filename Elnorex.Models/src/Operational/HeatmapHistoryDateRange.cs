namespace Elnorex.Models.Operational
{
    /// <summary>
    /// An enum representing the list of supported Heatmap history date ranges.
    /// </summary>
    public enum HeatmapHistoryDateRange
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Real-time
        /// </summary>
        RealTime = 1,
        /// <summary>
        /// Last 24 hours
        /// </summary>
        Last24Hours = 2,
        /// <summary>
        /// Last 7 days
        /// </summary>
        Last7Days = 3
    }
}
