/*
 * Decides whether a unit is online by adding a timeout to its last-seen time and comparing the
 * result with the current UTC time, once, in the constructor.
 */
using System;

namespace Elnorex.Models.Api
{
    public class UnitStatusResponce
    {
        public UnitStatusResponce() { }

        public UnitStatusResponce(Guid id, string name, DateTime? lastSeen, TimeSpan? timeOut)
        {
            Id = id;
            Name = name;
            LastSeen = lastSeen.GetValueOrDefault();
            // A null timeout means 20 minutes. A null lastSeen becomes DateTime.MinValue, which
            // makes Online false. Example: a unit last seen at 10:00 UTC with no timeout is online
            // through 10:20.
            TimeSpan timeOutSpan = timeOut ?? TimeSpan.FromMinutes(20);

            // LastSeen is compared with UtcNow, so it must be in UTC.
            Online = LastSeen.AddMinutes(timeOutSpan.TotalMinutes) >= DateTime.UtcNow;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime LastSeen { get; set; }
        public bool Online { get; set; }
    }
}
