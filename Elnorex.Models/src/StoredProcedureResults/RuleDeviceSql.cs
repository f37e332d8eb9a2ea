/*
 * Plain data row for one device's settings within a rule: ids tying it to a schedule, sensor
 * trigger, timer or manual task, its throttle or BACnet output, override flag, unit and metric,
 * and a setpoint option with offset.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class RuleDeviceSql
    {
        /// <summary>
        /// Starts null and has no property setter, so only SetSetpointAdjustedThrottle changes it.
        /// </summary>
        private byte? _setpointAdjustedThrottle;

        /// <summary>
        /// These four ids are plain ints, so an unset link reads as 0.
        /// </summary>
        public int ScheduleId { get; set; }

        public int SensorTriggerId { get; set; }

        public int TimerId { get; set; }

        public int ManualTaskId { get; set; }

        public Guid DeviceId { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public bool IsDeviceOverride { get; set; }

        public UnitOfMeasure? UnitOfMeasure { get; set; }

        public DataPointMetric? DataPointMetric { get; set; }

        public SetpointVariables? SetPointOptions { get; set; }

        public decimal? SetPointOffset { get; set; }

        public byte? SetpointAdjustedThrottle { get => _setpointAdjustedThrottle; }

        public void SetSetpointAdjustedThrottle(byte? setpointAdjustedThrottle)
        {
            _setpointAdjustedThrottle = setpointAdjustedThrottle;
        }
    }
}
