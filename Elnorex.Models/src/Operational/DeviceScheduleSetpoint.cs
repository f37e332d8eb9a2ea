/*
 * Takes a snapshot of a DeviceSchedule as a setpoint, replacing throttle, BACnet value and
 * setpoint options with per-device values from a lookup keyed by device id. It can also write a
 * snapshot's values back onto a schedule. Generate builds the snapshot and its RuleDevice copies.
 * MergeSetPoint copies throttle and BacnetValue back to the schedule and to rule devices matched
 * by DeviceId. The blueprint start time and a time range live in private fields reached only
 * through their get and set methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class DeviceScheduleSetpoint : Entity, ISetpointTemplate
    {
        /// <summary>
        /// Read by GetBlueDateTime and written by SetBlueprintDateTime; nothing else in this class
        /// touches it.
        /// </summary>
        private DateTime? _blueprintStartTime;
        /// <summary>
        /// Together with _endTime, this is returned by GetTimeRange and set by SetTimeRange; both
        /// are default(DateTime) until set.
        /// </summary>
        private DateTime _starTime;
        private DateTime _endTime;

        public DeviceScheduleSetpoint()
        {
            this.RuleDevices = new List<RuleDevice>();
        }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        // Indicates the day of the week on which this schedule runs
        public DayOfWeek DaysOfWeek { get; set; }

        public SetpointVariables DeviceSetpointOptions { get; set; }

        /// <summary>
        /// The throttle setting associated with an on-command.
        /// Should be treated as invalid (0) if IsOn == false.
        /// </summary>
        public byte? Throttle { get; set; }
        
        /// <summary>
        /// The number of seconds to smoothly transition the throttle at the beginning of the schedule's commanded on-period.
        /// Has no effect on off-periods.
        /// </summary>
        public int? ThrottleFadeIn { get; set; }

        /// <summary>
        /// The number of seconds to smoothly transition the throttle at the end of the schedule's commanded on-period.
        /// Has no effect on off-periods.
        /// </summary>
        public int? ThrottleFadeOut { get; set; }

        // On-schedule start
        public TimeSpan StartTime { get; set; }

        // Off-schedule start
        public TimeSpan EndTime { get; set; }

        // Serialized string used to convey setpoints
        public string BacnetValue { get; set; }

        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        /// <summary>
        /// Keys a setpoint by its minute range, so 60 and 120 give "60-120". For a setpoint built
        /// by Generate it gives "-2147483648-2147483647".
        /// </summary>
        public string GetMappingKey()
        {
            return string.Format("{0}-{1}", RelativeStartMinute, RelativeEndMinute);
        }

        public int? BlueprintId { get; set; }

        public virtual Blueprint Blueprint { get; set; }

        public int? SetpointId { get; set; }

        public virtual SetpointTemplate Setpoint { get; set; }

        public int? DeviceScheduleId { get; set; }

        public virtual DeviceSchedule DeviceSchedule { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public DateTime? GetBlueDateTime()
        {
            return this._blueprintStartTime;
        }

        public void SetBlueprintDateTime(DateTime dateTime)
        {
            this._blueprintStartTime = dateTime;
        }

        public Tuple<DateTime, DateTime> GetTimeRange()
        {
            return Tuple.Create<DateTime, DateTime>(_starTime, _endTime);
        }

        public void SetTimeRange(DateTime start, DateTime end)
        {
            _starTime = start;
            _endTime = end;
        }

        /// <summary>
        /// deviceValues maps a device id to (throttle, BacnetValue, setpoint options).
        /// entity.RuleDevices must be non-null because it is enumerated below.
        /// </summary>
        public static DeviceScheduleSetpoint Generate(DeviceSchedule entity,
            Dictionary<int, Tuple<byte?, string, SetpointVariables>> deviceValues)
        {
            // Starts from the schedule's own values with the widest possible minute range,
            // int.MinValue to int.MaxValue. Because of that range, the static Blueprint.HasOverlap
            // reports any candidate, such as 60–120, as overlapping through its first test.
            // Category, mapping and options start as None.
            var model = new DeviceScheduleSetpoint
            {
                DosingRecipeId = entity.DosingRecipeId,
                CropSteeringProgramId = entity.CropSteeringProgramId,
                DaysOfWeek = entity.DaysOfWeek,
                Throttle = entity.Throttle,
                ThrottleFadeIn = entity.ThrottleFadeIn,
                ThrottleFadeOut = entity.ThrottleFadeOut,
                StartTime = entity.StartTime,
                EndTime = entity.EndTime,
                BacnetValue = entity.BacnetValue,
                RelativeStartMinute = int.MinValue,
                RelativeEndMinute = int.MaxValue,
                Category = BlueprintCategory.None,
                SetPointMapping = SetPointMapping.None,
                DeviceSchedule = entity,
                DeviceScheduleId = entity.Id,
                DeviceSetpointOptions = SetpointVariables.None,
                CreateTimestamp = DateTime.UtcNow
            };

            // The schedule's own device overrides throttle, BacnetValue and options only when the
            // lookup has its id. Otherwise the copied schedule values stay and the options remain
            // None.
            if (entity.DeviceId.HasValue)
            {
                var hasDeviceEntry = deviceValues.ContainsKey(entity.DeviceId.Value);

                if (hasDeviceEntry)
                {
                    var item = deviceValues[entity.DeviceId.Value];

                    model.Throttle = item.Item1;
                    model.BacnetValue = item.Item2;
                    model.DeviceSetpointOptions = item.Item3;
                }
            }

            // Only rule devices whose id is in the lookup with a non-null entry are copied. The
            // rest are left out of the snapshot entirely, not copied unchanged.
            foreach (var ruleDevice in entity.RuleDevices)
            {
                var hasDeviceEntry = deviceValues.ContainsKey(ruleDevice.DeviceId);

                if (hasDeviceEntry)
                {
                    var device = deviceValues[ruleDevice.DeviceId];

                    if (device != null)
                    {
                        var tempRule = new RuleDevice
                        {
                            DeviceScheduleSetpoint = model,
                            DeviceId = ruleDevice.DeviceId,
                            Throttle = device.Item1,
                            BacnetValue = device.Item2,
                            SetPointOptions = device.Item3,
                            CreateTimestamp = DateTime.UtcNow
                        };

                        model.RuleDevices.Add(tempRule);
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Mutates and returns the same schedule instance, and a null shadow returns it untouched.
        /// Only throttle and BacnetValue are copied back; setpoint options, fades and times are
        /// not.
        /// </summary>
        public static DeviceSchedule MergeSetPoint(DeviceSchedule schedule,
            DeviceScheduleSetpoint shadow)
        {
            if (shadow == null)
            {
                return schedule;
            }

            schedule.BacnetValue = shadow.BacnetValue;
            schedule.Throttle = shadow.Throttle;

            // Each schedule rule device takes its values from the first shadow rule device with
            // the same DeviceId; devices without a match keep their current values.
            foreach (var device in schedule.RuleDevices)
            {
                var shadowMatch =
                    shadow.RuleDevices.FirstOrDefault(x => x.DeviceId == device.DeviceId);

                if (shadowMatch != null)
                {
                    device.Throttle = shadowMatch.Throttle;
                    device.BacnetValue = shadowMatch.BacnetValue;
                }
            }

            return schedule;
        }
    }
}
