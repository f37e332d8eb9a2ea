/*
 * The full description of a sensor as the API returns it. It extends the slim response with its
 * module, type, group and unit, its calibration, grow medium and input type, its display range,
 * its manual adjustment limits, the scalings it supports, and its alerts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class SensorResponse : SensorSlimResponse
    {
        /// <summary>
        /// Required only fails on null, so on this non-nullable Guid an empty Guid still passes
        /// validation.
        /// </summary>
        [Required]
        public Guid ModuleId { get; set; }

        public ProductType? ModuleProductType { get; set; }

        /// <summary>
        /// The length limit is checked only when data annotations are validated, not when the
        /// property is set.
        /// </summary>
        [StringLength(50)]
        public string SerialNumber { get; set; }

        public int SortId { get; set; }

        public SensorType SensorType { get; set; }

        public SensorGroup SensorGroup { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }

        public float? CalibrationSlope { get; set; }

        public float? CalibrationSlope2 { get; set; }

        public float? CalibrationIntercept { get; set; }

        public float? CalibrationValue { get; set; }

        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }

        public DataPointMetric? CalibrationDataPointMetric { get; set; }

        public SensorType? CalibrationSensorType { get; set; }

        public GrowMedium GrowMedium { get; set; }

        public SoilECType SoilEcType { get; set; }

        public UniversalInputType UniversalInputType { get; set; }

        public string ReadingSuffix { get; set; }

        public string AbbreviatedReadingField { get; set; }

        public decimal MinRange { get; set; }

        public decimal MaxRange { get; set; }

        public bool AllowManualAdjustment { get; set; }

        /// <summary>
        /// Range and step of a manual adjustment; they go with AllowManualAdjustment.
        /// </summary>
        public float ManualAdjustmentRange { get; set; }

        public float ManualAdjustmentStepValue { get; set; }

        public bool AllowProportionalControl { get; set; }

        public bool SupportsCurrentLoopScaling { get; set; }

        public bool SupportsAnalogVoltageScaling { get; set; }

        public bool SupportsPercentageScaling { get; set; }

        public bool SupportsResistanceScaling { get; set; }

        public bool SupportsGrowNetScaling { get; set; }

        /// <summary>
        /// May be null when the alerts were not filled in.
        /// </summary>
        public List<SensorAlertResponse> Alerts { get; set; }
    }
}
