/*
 * Plain data row for one sensor-triggered rule: the sensor and its calibration, a comparison
 * against Value with a reset threshold, run-time limits and an optional time window,
 * proportional-control settings, output settings, per-device settings and setpoint options.
 * Deadband and MappedSetpointOption are derived from the stored fields.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.StoredProcedureResults
{
    public class SensorTriggerSql
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid RuleGroupId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? DosingRecipeId { get; set; }

        public Guid SensorId { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }

        public DataPointMetric? CalibrationDataPointMetric { get; set; }

        public ComparisonType ComparisonType { get; set; }

        public decimal Value { get; set; }

        public decimal ResetThreshold { get; set; }

        /// <summary>
        /// Half the gap between trigger and reset values, whichever is larger: Value 80 with
        /// ResetThreshold 76 gives 2, as does Value 76 with ResetThreshold 80.
        /// </summary>
        public decimal Deadband { get => Math.Abs(this.Value - this.ResetThreshold) / 2; }

        public DayNightOption DayNightOption { get; set; }

        public bool IsOverride { get; set; }

        public TimeSpan? MinimumDuration { get; set; }

        public TimeSpan? MaxRunDuration { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public TimeSpan? MinRunDuration { get; set; }

        public bool? MaxRunForceOff { get; set; }
        
        public bool IsProportionalControl { get; set; }

        public byte? PropControlStartingThrottle { get; set; }

        public TimeSpan? PropControlRefreshRate { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public bool IsActive { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public IEnumerable<RuleDeviceSql> RuleDevices { get; set; }

        public Guid? CropSteeringProgramId { get; set; }

        public bool IsAdaptiveLightDimming { get; set; }

        public SetpointVariables? SetpointOption { get; set; }

        public int? ProgramId { get; set; }

        public decimal SetPointOffset { get; set; }

        /// <summary>
        /// Treats SetpointVariables.None the same as no option: null or None both give null, any
        /// other value is returned unchanged.
        /// </summary>
        public SetpointVariables? MappedSetpointOption
        {
            get
            {
                if (this.SetpointOption == null || this.SetpointOption == SetpointVariables.None)
                {
                    return null;
                }

                return this.SetpointOption.Value;
            }
        }
    }
}
