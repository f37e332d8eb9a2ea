/*
 * Describes one sensor as a serializable model: identity, owning module, hardware input, nullable
 * calibration values, medium and input types, and the scaling modes it supports. It also carries a
 * reading suffix, rule eligibility, alerts, min and max range, sort order, and nullable sensor and
 * calibration sensor types.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Services.CloudApi.Models
{
    public class SensorResponse
    {
        public Guid Guid { get; set; }
        public Guid ModuleId { get; set; }
        public string Name { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public float? CalibrationSlope { get; set; }
        public float? CalibrationIntercept { get; set; }
        public float? CalibrationValue { get; set; }
        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }
        public DataPointMetric? CalibrationDataPointMetric { get; set; }
        public GrowMedium? GrowMedium { get; set; }
        public SoilECType? SoilEcType { get; set; }
        public UniversalInputType? UniversalInputType { get; set; }
        public bool SupportsCurrentLoopScaling { get; set; }
        public bool SupportsAnalogVoltageScaling { get; set; }
        public bool SupportsPercentageScaling { get; set; }
        public bool SupportsResistanceScaling { get; set; }

        public string ReadingSuffix { get; set; }

        public bool IsEligibleForRules { get; set; }

        public IList<SensorAlertResponse> Alerts { get; set; }
        public string SerialNumber { get; set; }

        public decimal MinRange { get; set; }
        public decimal MaxRange { get; set; }
        public int SortId { get; set; }
        public SensorType? SensorType { get; set; }
        public SensorType? CalibrationSensorType { get; set; }

        /// <summary>
        /// Returns Name, so lists and debug views show the sensor name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
