/*
 * Plain data row for one repeating timer rule: target device or dosing recipe, a start timestamp,
 * how often it fires and for how long, the day/night option, an optional time window and sync
 * time, output settings, per-device settings and program links.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.StoredProcedureResults
{
    public class TimerSql
    {
        public int Id { get; set; }

        public Guid Guid { get; set; }

        public Guid RuleGroupId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? DosingRecipeId { get; set; }

        /// <summary>
        /// StartTimestamp, Frequency and Duration are not nullable, while StartTime, EndTime and
        /// SyncTime may be null.
        /// </summary>
        public DateTime StartTimestamp { get; set; }

        public TimeSpan Frequency { get; set; }

        public TimeSpan Duration { get; set; }

        public DayNightOption DayNightOption { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public TimeSpan? SyncTime { get; set; }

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

        public int? ProgramId { get; set; }
    }
}
