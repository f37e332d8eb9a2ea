using System;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// output of tool used to check for long running and blocked sql processed
    /// </summary>
    public class DBSQLMonitor
    {
        /// <summary>
        /// Number of process that exceed threshold
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// date and time of check
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
