/*
 * Holds one room's dashboard reading as plain settable properties; every value-typed member is
 * nullable and the strings may be null, so any part can be absent.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class OrgDashboardReadingByRoom
    {
        public Guid? RoomId { get; set; }
        public string RoomName { get; set; }
        public SensorType? SensorType { get; set; }
        public SensorGroup? SensorGroup { get; set; }
        public decimal? Value { get; set; }
        public string Suffix { get; set; }
        public string FormattedValue { get; set; }
        public DateTime? Timestamp { get; set; }
    }
}
