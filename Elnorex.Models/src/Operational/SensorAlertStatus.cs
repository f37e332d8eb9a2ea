/*
 * Flattens one sensor alert into a single record of plain values: organization, controller, module
 * and sensor identity, time zone details, the alert's comparison, threshold and time window, and
 * the reading with its unit and time. It has no navigation properties and no methods, so whatever
 * fills it has to supply every value, and the IsActive, IsDaytime and IsTriggered flags are stored
 * rather than computed here.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class SensorAlertStatus
    {
        public int SensorAlertId { get; set; }
        public Guid SensorAlertGuid { get; set; }
        public Nullable<System.Guid> OrganizationGuid { get; set; }
        public string OrganizationName { get; set; }
        public Guid ControllerGuid { get; set; }
        public string ControllerName { get; set; }
        public string TimeZoneId { get; set; }
        public decimal TimeZoneOffset { get; set; }
        public bool TimeZoneObservesDaylightSaving { get; set; }
        public string ModuleName { get; set; }
        public Guid SensorGuid { get; set; }
        public string SensorName { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public ComparisonType ComparisonType { get; set; }
        public decimal Threshold { get; set; }
        public decimal Value { get; set; }
        public UnitOfMeasure UnitOfMeasure { get; set; }
        public DateTime Timestamp { get; set; }
        public DayNightOption DayNightOption { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public TimeSpan? MinimumDuration { get; set; }
        public bool IsActive { get; set; }
        public bool IsDaytime { get; set; }
        public bool IsTriggered { get; set; }
        public DateTime? LastNotifiedTimestamp { get; set; }
        public string EmailAddresses { get; set; }
        public string PushNotificationUsername { get; set; }
    }
}
