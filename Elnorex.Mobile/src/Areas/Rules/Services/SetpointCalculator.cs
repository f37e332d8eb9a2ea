/*
 * The thresholds of a sensor trigger as the rule pages show them (the value it acts at and the
 * value it resets at) and as the controller stores them (a setpoint with an offset and a deadband
 * either side). The arithmetic is the model's (DeviceSensorTrigger); this gives it as tuples.
 */
using Elnorex.Models.Api;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;

namespace Elnorex.Mobile.Areas.Rules.Services
{
    public static class SetpointCalculator
    {
        /// <summary>
        /// The value the trigger acts at and the value it resets at.
        /// </summary>
        public static (decimal value, decimal resetThreshold) CalculateValueFromSetpoint(DeviceSensorTriggerResponse sensorTrigger)
        {
            var values = DeviceSensorTrigger.CalculateValueFromSetPoint(sensorTrigger.ComparisonType, sensorTrigger.SetpointValue,
                sensorTrigger.Deadband, sensorTrigger.SetpointOffset);

            return (values.Item1, values.Item2);
        }

        /// <summary>
        /// The setpoint (midway between the two thresholds, less the offset) and the deadband (half
        /// their distance) to store for a trigger.
        /// </summary>
        public static (decimal setpoint, decimal deadband) CalculateSetpointValues(decimal value, decimal resetThreshold, decimal setpointOffset)
        {
            var values = DeviceSensorTrigger.CalculateSetPointValues(value, resetThreshold, setpointOffset);

            return (values.Item1, values.Item2);
        }
    }
}
