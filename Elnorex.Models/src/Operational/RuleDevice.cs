
/*
 * Links one device to the rules that drive it. Optional ids point to a schedule, sensor trigger,
 * timer, manual task or crop steering program, and to setpoint schedule, sensor-trigger and timer
 * variants. It also carries throttle, BACnet value, override flag and setpoint offset settings.
 */
namespace Elnorex.Models.Operational
{
    public class RuleDevice : Entity
    {
        public int? ScheduleId { get; set; }
        public int? SensorTriggerId { get; set; }
        public int? TimerId { get; set; }
        public int? ManualTaskId { get; set; }
        public int? CropSteeringProgramId { get; set; }

        public int DeviceId { get; set; }

        public byte? Throttle { get; set; }
        /// <summary>
        /// Outside code can read this value but must call SetAdjustedThrottle to change it.
        /// </summary>
        public byte? SetpointAdjustedThrottle { get; private set; }

        public string BacnetValue { get; set; }

        public bool IsDeviceOverride { get; set; }

        public SetpointVariables? SetPointOptions { get; set; }
        public decimal? SetPointOffset { get; set; }

        public int? SetpointScheduleId { get; set; }
        public int? SetpointSensorTriggerId { get; set; }
        public int? SetpointTimerId { get; set; }

        // nav props
        public virtual Device Device { get; set; }
        public virtual DeviceSchedule DeviceSchedule { get; set; }
        public virtual DeviceSensorTrigger DeviceSensorTrigger { get; set; }
        public virtual DeviceTimer DeviceTimer { get; set; }
        public virtual ManualTask ManualTask { get; set; }
        public virtual CropSteeringProgram CropSteeringProgram { get; set; }
        public virtual DeviceTimerSetpoint DeviceTimerSetpoint { get; set; }
        public virtual DeviceScheduleSetpoint DeviceScheduleSetpoint { get; set; }
        public virtual DeviceSensorTriggerSetpoint DeviceSensorTriggerSetpoint { get; set; }

        #region Methods

        public void SetAdjustedThrottle(byte? value)
        {
            SetpointAdjustedThrottle = value;
        }

        /// <summary>
        /// True when this row has a DeleteTimestamp or when any non-null schedule, sensor trigger,
        /// timer, manual task or crop steering parent reports itself deleted. The three setpoint
        /// navigation properties are not consulted.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (DeleteTimestamp.HasValue) { return true; }

                if (DeviceSchedule != null && DeviceSchedule.IsDeleted) { return true; }
                if (DeviceSensorTrigger != null && DeviceSensorTrigger.IsDeleted) { return true; }
                if (DeviceTimer != null && DeviceTimer.IsDeleted) { return true; }
                if (ManualTask != null && ManualTask.IsDeleted) { return true; }
                if (CropSteeringProgram != null && CropSteeringProgram.IsDeleted) { return true; }

                return false;
            }
        }

        #endregion
    }
}
