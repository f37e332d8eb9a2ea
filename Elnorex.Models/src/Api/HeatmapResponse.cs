/*
 * A heatmap as the cloud service returns it: a background image and its groups, each showing one
 * particle sensor's readings within MinReading and MaxReading. Sensors are placed by two points
 * each; devices are placed by one point and a size. HeatmapHistory carries the sensors' readings
 * and the devices' state changes, keyed by the same SensorId and DeviceId that the group entries
 * hold.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class HeatmapResponse
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }
        public string Name { get; set; }
        public string BackgroundImageUrl { get; set; }
        public IEnumerable<HeatmapGroupResponse> Groups { get; set; }
    }

    public class HeatmapGroupResponse
    {
        public Guid Id { get; set; }
        public Guid HeatmapId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The particle sensor whose readings this group shows; MinReading and MaxReading give its
        /// range.
        /// </summary>
        public Operational.ParticleSensor ParticleSensor { get; set; }
        public decimal MinReading { get; set; }
        public decimal MaxReading { get; set; }
        public IEnumerable<HeatmapSensorResponse> Sensors { get; set; }
        public IEnumerable<HeatmapDeviceResponse> Devices { get; set; }
    }

    public class HeatmapDeviceResponse
    {
        public Guid Id { get; set; }
        public Guid HeatmapGroupId { get; set; }
        public Guid DeviceId { get; set; }
        public DeviceType DeviceType { get; set; }
        public decimal LocationX { get; set; }
        public decimal LocationY { get; set; }
        public decimal Size { get; set; }
    }

    public class HeatmapSensorResponse
    {
        public Guid Id { get; set; }
        public Guid HeatmapGroupId { get; set; }
        public Guid SensorId { get; set; }
        public decimal LocationX0 { get; set; }
        public decimal LocationY0 { get; set; }
        public decimal LocationX1 { get; set; }
        public decimal LocationY1 { get; set; }
    }

    public class HeatmapHistory
    {
        /// <summary>
        /// Either collection may be null, since nothing here sets it.
        /// </summary>
        public IEnumerable<HeatmapHistorySensor> Sensors { get; set; }
        public IEnumerable<HeatmapHistoryDevice> Devices { get; set; }
    }

    public class HeatmapHistorySensor
    {
        public Guid SensorId { get; set; }
        public string Suffix { get; set; }
        public IEnumerable<SensorReading> SensorReadings { get; set; }
    }

    public class HeatmapHistoryDevice
    {
        public Guid DeviceId { get; set; }
        /// <summary>
        /// Each device carries its type, alongside its state changes.
        /// </summary>
        public DeviceType DeviceType { get; set; }
        public IEnumerable<DeviceStateChange> StateChanges { get; set; }
    }
}
