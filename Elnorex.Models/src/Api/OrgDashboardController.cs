/*
 * Organization dashboard payloads. OrgDashboardController bundles one controller's sensor readings
 * and device states. OrgDashboardControllerByRoom groups readings under a room, and its RoomId may
 * be null.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class OrgDashboardController
    {
        public Guid ControllerId { get; set; }
        public string ControllerName { get; set; }
        public string DeviceId { get; set; }
        public bool ConvertedToRoom { get; set; }
        public IEnumerable<OrgDashboardReading> OrgDashboardReadings { get; set; }
        public IEnumerable<OrgDashboardDeviceState> OrgDashboardDeviceStates { get; set; }
        public bool IsController { get; set; }
    }

    public class OrgDashboardControllerByRoom
    {
        public Guid? RoomId { get; set; }
        public string RoomName { get; set; }
        public IEnumerable<OrgDashboardReadingByRoom> OrgDashboardReadings { get; set; }
    }

    /// <summary>
    /// One sensor reading tagged with its module and sensor. Value is the raw number, Suffix and
    /// FormattedValue carry display text, and the calibration metric and unit may be null.
    /// </summary>
    public class OrgDashboardReading
    {
        public Guid ModuleId { get; set; }
        public string ModuleName { get; set; }
        public string ModuleSerialNumber { get; set; }
        public ProductType ProductType { get; set; }
        public bool IsAggregate { get; set; }
        public Guid SensorId { get; set; }
        public string SensorName { get; set; }
        public string ShortSensorName { get; set; }
        public string AbbreviatedReadingField { get; set; }
        public Operational.ParticleSensor ParticleSensor { get; set; }
        public DataPointMetric? CalibrationDataPointMetric { get; set; }
        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }
        public decimal? Value { get; set; }
        public string Suffix { get; set; }
        public string FormattedValue { get; set; }
        public int SortId { get; set; }
        public DateTime? Timestamp { get; set; }
    }

    /// <summary>
    /// One device's state on the dashboard. IsManual, State and Throttle are nullable, so any of
    /// them can be sent without a value.
    /// </summary>
    public class OrgDashboardDeviceState
    {
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public Operational.ParticleDevice ParticleDevice { get; set; }
        public bool? IsManual { get; set; }
        public bool? State { get; set; }
        public int? Throttle { get; set; }
        public int SortId { get; set; }
        public DateTime? Timestamp { get; set; }
    }
}
