using Elnorex.Models.Operational.Setpoint;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class SetpointTemplate : ApiEntity
    {
        public SetpointTemplate()
        {
            this.Timers = new List<DeviceTimerSetpoint>();
            this.Schedules = new List<DeviceScheduleSetpoint>();
            this.Alerts = new List<SensorAlertSetpoint>();
            this.Triggers = new List<DeviceSensorTriggerSetpoint>();
        }

        // IsTemplate == true, RelativeStartMinute and RelativeEndMinute are meaningless and have to be 0
        // Index to indicate the position of the Blueprint in a day's schedule
        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        // Indicate if a setpoint is a template or not
        public bool IsTemplate { get; set; }

        // The category of this blueprint
        public BlueprintCategory Category { get; set; }

        // The start time of the blueprint. This is used for overlaping check
        // ex. DayStart = 13:00, DayEnd = 03:00
        public TimeSpan DayStart { get; set; }

        // The start time of the blueprint. This is used for overlaping check
        // For multi-day setpoint, this is the date of when the setpoint starts being active
        public DateTime? ActiveDateTimeBegin { get; set; }

        // The end time of the blueprint. This is used for overlaping check
        public TimeSpan DayEnd { get; set; }

        // The end time of the blueprint. This is used for overlaping check
        // For multi-day setpoint, this is the date of when the setpoint stops being active
        public DateTime? ActiveDateTimeEnd { get; set; }

        public string Data { get; set; }

        public Dictionary<string, string> GetData()
        {
            if (!string.IsNullOrEmpty(this.Data))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Data);
            }

            return new Dictionary<string, string>();
        }

        public void SetData(Dictionary<string, string> data)
        {
            this.Data = JsonConvert.SerializeObject(data);
        }

        private Dictionary<string, string> _data;

        private string _dataSource;

        public string GetValue(string key)
        {
            if (_data == null || !ReferenceEquals(_dataSource, this.Data))
            {
                _data = GetData();
                _dataSource = this.Data;
            }

            if (_data.ContainsKey(key))
            {
                return _data[key];
            }

            return null;
        }

        public int? BlueprintId { get; set; }

        // The Blueprint that owns this Template
        // If null, template is a global template
        public Blueprint Blueprint { get; set; }

        public int BlueprintTemplateId { get; set; }

        // The Template that owns this Blueprint
        // If null, template is a global template
        public Blueprint BlueprintTemplate { get; set; }

        /// <summary>
        /// Timer Setpoints for the template
        /// </summary>
        public virtual ICollection<DeviceTimerSetpoint> Timers { get; set; }
        /// <summary>
        /// Scheduler Setpoints for the template
        /// </summary>
        public virtual ICollection<DeviceScheduleSetpoint> Schedules { get; set; }
        /// <summary>
        /// Alert Setpoints for the template
        /// </summary>
        public virtual ICollection<SensorAlertSetpoint> Alerts { get; set; }
        /// <summary>
        /// Trigger Setpoints for the template
        /// </summary>
        public virtual ICollection<DeviceSensorTriggerSetpoint> Triggers { get; set; }

        /// <summary>
        /// Lighting Curve Setpoints for the template
        /// </summary>
        public int? LightingCurveId { get; set; }
        public virtual SetpointScheduleDaily LightingCurve { get; set; }
        /// <summary>
        /// Environment Curve Setpoints for the template
        /// </summary>
        public int? EnvironmentCurveId { get; set; }
        public virtual SetpointScheduleDaily EnvironmentCurve { get; set; }
        /// <summary>
        /// Environment Curve Night Setpoints for the template
        /// </summary>
        public int? EnvironmentNightCurveId { get; set; }
        public virtual SetpointScheduleDaily EnvironmentNightCurve { get; set; }
        /// <summary>
        /// Irrigation Curve Setpoints for the template
        /// </summary>
        public int? IrrigationCurveId { get; set; }
        public virtual SetpointScheduleDaily IrrigationCurve { get; set; }

        /// <summary>
        /// Get the list of Timers of a given category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public IEnumerable<DeviceTimerSetpoint> GetTimerByCategory(BlueprintCategory category)
        {
            if (this.Timers != null)
            {
                return this.Timers.Where(x => x.Category == category).OrderBy(x => x.RelativeStartMinute);
            }

            return null;
        }

        /// <summary>
        /// Get the list of Schedules of a given category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public IEnumerable<DeviceScheduleSetpoint> GetScheduleByCategory(BlueprintCategory category)
        {
            if (this.Schedules != null)
            {
                return this.Schedules.Where(x => x.Category == category).OrderBy(x => x.RelativeStartMinute);
            }

            return null;
        }

        /// <summary>
        /// Get the list of Alerts of a given category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public IEnumerable<SensorAlertSetpoint> GetAlertsByCategory(BlueprintCategory category)
        {
            if (this.Alerts != null)
            {
                return this.Alerts.Where(x => x.Category == category).OrderBy(x => x.RelativeStartMinute);
            }

            return null;
        }

        /// <summary>
        /// Get the list of Triggers of a given category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public IEnumerable<DeviceSensorTriggerSetpoint> GetTriggersByCategory(BlueprintCategory category)
        {
            if (this.Triggers != null)
            {
                return this.Triggers.Where(x => x.Category == category).OrderBy(x => x.RelativeStartMinute);
            }

            return null;
        }

        /// <summary>
        /// Creates a copy of all setpoints as Templates
        /// </summary>
        public SetpointTemplate CopyAsTemplate()
        {
            var ret = new SetpointTemplate
            {
                RelativeStartMinute = this.RelativeStartMinute,
                RelativeEndMinute = this.RelativeEndMinute,
                Category = this.Category,
                IsTemplate = true,

                Data = this.Data
            };

            if (this.IsTemplate)
            {
                // If this entry is a template, copy existing BlueprintTemplateId
                ret.BlueprintTemplateId = this.BlueprintTemplateId;
            }
            else
            {
                ret.BlueprintTemplateId = this.BlueprintId.Value;
            }

            return ret;
        }

        /// <summary>
        /// Clone a template
        /// </summary>
        /// <param name="source">The source to clone</param>
        /// <returns>A copy of the original template</returns>
        public static SetpointTemplate Clone(SetpointTemplate source)
        {
            // Copies all values from the template as a new Template with no setpoints
            var ret = new SetpointTemplate
            {
                CreateTimestamp = DateTime.UtcNow,

                // info
                DayStart = source.DayStart,
                DayEnd = source.DayEnd,
                ActiveDateTimeBegin = source.ActiveDateTimeBegin,
                ActiveDateTimeEnd = source.ActiveDateTimeEnd,
                IsTemplate = source.IsTemplate,
                Category = source.Category,
            };
            ret.SetData(source.GetData());

            return ret;
        }

        /// <summary>
        /// Return an enumarable of Setpoint trigger types
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ISetpointTemplate> GetAll()
        {
            if (this.Schedules != null)
            {
                foreach (DeviceScheduleSetpoint schedule in this.Schedules)
                {
                    yield return schedule;
                }
            }

            if (this.Timers != null)
            {
                foreach (DeviceTimerSetpoint timer in this.Timers)
                {
                    yield return timer;
                }
            }

            if (this.Triggers != null)
            {
                foreach (DeviceSensorTriggerSetpoint trigger in this.Triggers)
                {
                    yield return trigger;
                }
            }

            if (this.Alerts != null)
            {
                foreach (SensorAlertSetpoint alert in this.Alerts)
                {
                    yield return alert;
                }
            }
        }
    }
}
