using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The last reported state of a module: when it was last seen and the error flags of its last report.
    /// </summary>
    public class ModuleStatus
    {
        public Guid ModuleId { get; set; }
        public string ErrorFlags { get; set; }
        public bool HasError { get; set; }
        public bool IsDisconnected { get; set; }
        public DateTime? Timestamp { get; set; }
        public DateTime? LastSeenTimestamp { get; set; }
    }
}
