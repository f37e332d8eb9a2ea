using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// A controller in the journal: its modules with their sensor statistics and device state changes, its notes, and
    /// its time zone so the client can show local times.
    /// </summary>
    public class JournalController
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string TimeZoneId { get; set; }
        public decimal TimeZoneOffset { get; set; }
        public bool TimeZoneObservesDaylightSaving { get; set; }
        public ICollection<JournalModule> Modules { get; set; }
        public ICollection<JournalNoteResponse> Notes { get; set; }
    }

    public class JournalModule
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ICollection<JournalSensor> Sensors { get; set; }
        public ICollection<JournalDevice> Devices { get; set; }
    }

    public class JournalDevice
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DeviceType DeviceType { get; set; }
        public ICollection<DeviceStateChange> StateChanges { get; set; }
    }
}
