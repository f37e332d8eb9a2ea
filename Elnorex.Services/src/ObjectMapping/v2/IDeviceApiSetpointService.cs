/*
 * Applies setpoint updates to device rules: schedules, sensor triggers and timers, and a rule
 * device by key, which also hands back its BACnet value and throttle.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping.v2
{
    public interface IDeviceApiSetpointService
    {
        void UpdateRuleDevice(int key, RuleDevice ruleDevice, out string bacnetValue, out byte throttle);

        void UpdateSchedule(DeviceSchedule schedule);

        void UpdateSensorTrigger(DeviceSensorTrigger sensorTrigger);

        void UpdateTimer(DeviceTimer timer);
    }
}
