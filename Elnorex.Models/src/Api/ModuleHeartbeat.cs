/*
 * Records when the module with ModuleId was last seen.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ModuleHeartbeat
    {
        public Guid ModuleId { get; set; }
        public DateTime LastSeenTimestamp { get; set; }
    }
}
