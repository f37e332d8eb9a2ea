/*
 * Stores one named input of a rule script. Which foreign key is set decides whether the input is a
 * plain setting string, a sensor reference or a device reference. The three Generate factories
 * build each kind, take RuleScriptId from the script's Id and stamp CreateTimestamp with the
 * current UTC time. The script therefore needs its Id assigned before a factory is called.
 */
using System;
using Newtonsoft.Json;

namespace Elnorex.Models.Operational
{
    public class RuleScriptProperty : ApiEntity
    {
        public int RuleScriptId { get; set; }
        public string Name { get; set; }
        //Input Type Selection
        public int? SensorId { get; set; }
        public int? DeviceId { get; set; }
        public string SettingsValue { get; set; }

        public virtual RuleScript RuleScript { get; set; }
        public virtual Sensor Sensor { get; set; }
        public virtual Device Device { get; set; }

        /// <summary>
        /// A property is a setting only when neither key is set; SettingsValue is not consulted.
        /// </summary>
        public bool IsSetting => !SensorId.HasValue && !DeviceId.HasValue;
        public bool IsSensorVariable => SensorId.HasValue;
        public bool IsDeviceVariable => DeviceId.HasValue;


        /// <summary>
        /// Returns 0 for a setting, 1 for a sensor and 2 for a device. The sensor check comes
        /// first, so a property with both SensorId and DeviceId set reports 1.
        /// </summary>
        public int GetInputType()
        {
            if (IsSetting)
                return 0;
            else if (IsSensorVariable)
                return 1;
            else
                return 2;
        }

        public static RuleScriptProperty GenerateSetting(RuleScript rule, string name, string value)
        {
            return new RuleScriptProperty { RuleScriptId = rule.Id, Name = name, SettingsValue = value, CreateTimestamp = DateTime.UtcNow };
        }

        public static RuleScriptProperty GenerateDevice(RuleScript rule, string name, Device device)
        {
            return new RuleScriptProperty { RuleScriptId = rule.Id, Name = name, DeviceId = device.Id, Device = device, CreateTimestamp = DateTime.UtcNow };
        }

        public static RuleScriptProperty GenerateSensor(RuleScript rule, string name, Sensor sensor)
        {
            return new RuleScriptProperty { RuleScriptId = rule.Id, Name = name, SensorId = sensor.Id, Sensor = sensor, CreateTimestamp = DateTime.UtcNow };
        }
    }
}
