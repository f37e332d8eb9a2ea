/*
 * Plain data row for one schedule rule in a rule group: target device or dosing recipe, time
 * window and days, optional fade-in and fade-out, output settings, per-device settings, links to a
 * program, and setpoint options. MappedSetpointOption derives a nullable view of SetpointOption.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ScheduleSql
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid RuleGroupId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? DosingRecipeId { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Qualified because both System and Elnorex.Models.Operational are imported, and the short
        /// name DayOfWeek is used in both namespaces.
        /// </summary>
        public Operational.DayOfWeek DaysOfWeek { get; set; }

        public int? ThrottleFadeIn { get; set; }

        public int? ThrottleFadeOut { get; set; }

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

        public DateTime UpdateTimestamp { get; set; }

        public Guid? CropSteeringProgramId { get; set; }

        public SetpointVariables? SetpointOption { get; set; }

        public SetpointVariables? DeviceSetpointOption { get; set; }

        public decimal? DeviceSetpointOffset { get; set; }

        public int? ProgramId { get; set; }

        /// <summary>
        /// Treats SetpointVariables.None the same as no option: null or None both give null, any
        /// other value is returned unchanged. DeviceSetpointOption plays no part.
        /// </summary>
        public SetpointVariables? MappedSetpointOption
        {
            get
            {
                if (SetpointOption == null || SetpointOption == SetpointVariables.None)
                {
                    return null;
                }

                return SetpointOption.Value;
            }
        }
    }
}
