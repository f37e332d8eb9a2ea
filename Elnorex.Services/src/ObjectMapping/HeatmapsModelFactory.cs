/*
 * Maps heatmap entities into API response objects, going from a heatmap down to its groups and
 * from each group to its sensors and devices, while leaving out entries that carry a
 * DeleteTimestamp. The history path groups raw sensor rows into per-sensor reading series and raw
 * device rows into per-device state-change series. The injected reading converter supplies unit
 * conversion and display suffixes, and both group mapping and sensor-history mapping depend on it.
 * Child collections are LINQ queries, so filtering and conversion run only when the caller
 * enumerates them.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;
using Operational = Elnorex.Models.Operational;
using HeatmapHistoryDevice = Elnorex.Models.Api.HeatmapHistoryDevice;
using HeatmapHistorySensor = Elnorex.Models.Api.HeatmapHistorySensor;
using DeviceStateChange = Elnorex.Models.Api.DeviceStateChange;

namespace Elnorex.Services.ObjectMapping
{
    public class HeatmapsModelFactory : IHeatmapsModelFactory
    {
        private readonly ISensorReadingConverter _sensorReadingConverter;

        /// <summary>
        /// The converter defaults to null, but CreateHeatmapGroup and the sensor-history mapping
        /// call it, so those paths need one supplied.
        /// </summary>
        public HeatmapsModelFactory (ISensorReadingConverter sensorReadingConverter = null)
        {
            _sensorReadingConverter = sensorReadingConverter;
        }

        public HeatmapResponse CreateHeatmap (Heatmap heatmap)
        {
            var response = new HeatmapResponse
            {
                Id = heatmap.Guid,
                OrganizationId = heatmap.Organization.Guid,
                Name = heatmap.Name,
                BackgroundImageUrl = $"/api/HeatmapBackgroundImages/{heatmap.Guid}"
            };
            // The null-conditional leaves Groups null, not empty, when the heatmap has no loaded
            // group collection.
            response.Groups = heatmap.HeatmapGroups?
                .Where (g => !g.DeleteTimestamp.HasValue)
                .Select (CreateHeatmapGroup);

            return response;
        }

        public HeatmapDeviceResponse CreateHeatmapDevice (HeatmapDevice heatmapDevice)
        {
            return new HeatmapDeviceResponse
            {
                Id = heatmapDevice.Guid,
                HeatmapGroupId = heatmapDevice.HeatmapGroup.Guid,
                DeviceId = heatmapDevice.Device.Guid,
                DeviceType = heatmapDevice.Device.DeviceType,
                LocationX = heatmapDevice.LocationX,
                LocationY = heatmapDevice.LocationY,
                Size = heatmapDevice.Size
            };
        }

        public HeatmapGroupResponse CreateHeatmapGroup (HeatmapGroup heatmapGroup)
        {
            var response = new HeatmapGroupResponse
            {
                Id = heatmapGroup.Guid,
                HeatmapId = heatmapGroup.Heatmap.Guid,
                Name = heatmapGroup.Name,
                ParticleSensor = heatmapGroup.ParticleSensor,
                MinReading = _sensorReadingConverter.GetConvertedValue(heatmapGroup.MinReading, heatmapGroup.ParticleSensor, false),
                MaxReading = _sensorReadingConverter.GetConvertedValue(heatmapGroup.MaxReading, heatmapGroup.ParticleSensor, false),
            };

            response.Sensors = heatmapGroup.HeatmapSensors?
                .Where (s => !s.DeleteTimestamp.HasValue)
                .Select (CreateHeatmapSensor);

            response.Devices = heatmapGroup.HeatmapDevices?
                .Where (s => !s.DeleteTimestamp.HasValue)
                .Select (CreateHeatmapDevice);

            return response;
        }

        /// <summary>
        /// A null sensors or devices argument yields a null Sensors or Devices property rather than
        /// an empty sequence.
        /// </summary>
        public HeatmapHistory CreateHeatmapHistory (IEnumerable<Operational.HeatmapHistorySensor> sensors, IEnumerable<Operational.HeatmapHistoryDevice> devices)
        {
            var responseSensors = getHeatmapHistorySensors (sensors);
            var responseDevices = getHeatmapHistoryDevices (devices);

            return new HeatmapHistory
            {
                Sensors = responseSensors,
                Devices = responseDevices
            };
        }

        public HeatmapSensorResponse CreateHeatmapSensor (HeatmapSensor heatmapSensor)
        {
            return new HeatmapSensorResponse
            {
                Id = heatmapSensor.Guid,
                HeatmapGroupId = heatmapSensor.HeatmapGroup.Guid,
                SensorId = heatmapSensor.Sensor.Guid,
                LocationX0 = heatmapSensor.LocationX0,
                LocationY0 = heatmapSensor.LocationY0,
                LocationX1 = heatmapSensor.LocationX1,
                LocationY1 = heatmapSensor.LocationY1
            };
        }

        private static IEnumerable<HeatmapHistoryDevice> getHeatmapHistoryDevices (IEnumerable<Operational.HeatmapHistoryDevice> devices)
        {
            // The anonymous-type key compares DeviceId and DeviceType by value, so rows for one
            // device that differ in DeviceType become separate entries.
            var grouped = devices?.GroupBy (d => new { d.DeviceId, d.DeviceType } );

            return grouped?.Select (g => new HeatmapHistoryDevice
            {
                DeviceId = g.Key.DeviceId,
                DeviceType = g.Key.DeviceType,
                StateChanges = g
                    .Where (d => d.IsActive.HasValue && d.Timestamp.HasValue)
                    .Select (d => new DeviceStateChange
                    {
                        IsActive = d.IsActive.Value,
                        IsManual = d.IsManual,
                        Throttle = d.Throttle,
                        DateTime = d.Timestamp.Value
                    })
            });
        }

        private IEnumerable<HeatmapHistorySensor> getHeatmapHistorySensors (IEnumerable<Operational.HeatmapHistorySensor> sensors)
        {
            // UnitOfMeasure and DataPointMetric are part of the key, so one sensor reported in two
            // units yields two entries, each with its own suffix.
            var grouped = sensors?.GroupBy (s => new { s.SensorId, s.ParticleSensor, s.UnitOfMeasure, s.DataPointMetric } );

            return grouped?.Select (g => new HeatmapHistorySensor
            {
                SensorId = g.Key.SensorId,
                Suffix = _sensorReadingConverter.GetSuffix (g.Key.ParticleSensor, g.Key.UnitOfMeasure, g.Key.DataPointMetric),
                SensorReadings = g
                    .Where (s => s.Value.HasValue && s.Timestamp.HasValue) 
                    .Select (s => new SensorReading
                    {
                        Value = _sensorReadingConverter.GetConvertedValue (s.Value.Value, s.UnitOfMeasure, s.DataPointMetric),
                        DateTime = s.Timestamp.Value
                    })
            });
        }
    }
}
