/*
 * Status snapshot of one module. IsOnline is stored as given; it is not computed here from
 * LastSeen and TimeoutDuration.
 */
using System;

namespace Elnorex.Models.Api.v2
{
    public class ModuleSummaryResponse
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime LastSeen { get; set; }
        public int TimeoutDuration { get; set; }
        public bool IsOnline { get; set; }
    }
}
