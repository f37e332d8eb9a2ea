/*
 * Body for creating or updating an automation script rule: its rule group, days, day/night option
 * and time window, the script file, and the values the script receives. DaysOfWeek is written as
 * Operational.DayOfWeek because System is also imported and the bare name would be ambiguous.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ScriptRuleRequest
    {
        /// <summary>
        /// Creating the collections up front means a body that omits settings or variables binds to
        /// empty lists, not null.
        /// </summary>
        public ScriptRuleRequest()
        {
            Settings = new List<ScriptRuleSetting>();
            DeviceVariables = new List<ScriptRuleDeviceVariable>();
            SensorVariables = new List<ScriptRuleSensorVariable>();
        }

        [Required]
        public Guid RuleGroupId { get; set; }

        [Required]
        public Operational.DayOfWeek DaysOfWeek { get; set; }

        [Required]
        public DayNightOption DayNightOption { get; set; }

        [Required]
        public TimeSpan StartTime { get; set; }

        [Required]
        public TimeSpan EndTime { get; set; }

        public bool? IsActive { get; set; }

        public string DisplayName { get; set; }

        [Required]
        public string FileName { get; set; }

        public ICollection<ScriptRuleSetting> Settings { get; set; }

        public ICollection<ScriptRuleDeviceVariable> DeviceVariables { get; set; }

        public ICollection<ScriptRuleSensorVariable> SensorVariables { get; set; }
    }

    public class ScriptRuleSetting
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Binds a name used by the script to a device identifier; ScriptRuleSensorVariable does the
    /// same for sensors.
    /// </summary>
    public class ScriptRuleDeviceVariable
    {
        public string Name { get; set; }

        public Guid DeviceId { get; set; }
    }

    public class ScriptRuleSensorVariable
    {
        public string Name { get; set; }

        public Guid SensorId { get; set; }
    }
}
