/*
 * Renders a module record as indented, human-readable text made of "Name -> value" lines. ToString
 * walks the module's own scalar fields first, then each collection in a fixed order, then the two
 * motor-control devices, the gateway and the linked modules. Scalar fields are found by reflection
 * in appendLinesFromObjectProperties. Vector fields are read with index methods, which reflection
 * does not list as properties, so every list gets its own explicit loop. Only one StringBuilder is
 * passed down, so output order is call order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Google.FlatBuffers;
using Elnorex.Models;

namespace Elnorex.Models.FlatBuffers.v2.Module
{
    public static class fbModuleExtensions
    {
        /// <summary>
        /// A plain static method, not an override or extension, so callers must write
        /// fbModuleExtensions.ToString(module).
        /// </summary>
        public static string ToString(fbModule module)
        {
            var sb = new StringBuilder();
            var type = typeof(fbModule);
            appendLinesFromObjectProperties(module, type, sb, null as string);

            appendSensors(module, sb);
            appendDevices(module, sb);
            appendSchedules(module, sb);
            appendSensorTriggers(module, sb);
            appendTimers(module, sb);
            appendManualTasks(module, sb);

            // Section headers are always written, even when the value is absent, so every dump
            // keeps the same outline.
            sb.AppendLine("OpenMotorControlDevice ->");
            if (module.OpenMotorControlDevice != null)
                appendLinesFromObjectProperties(module.OpenMotorControlDevice.Value, typeof(fbMotorControlDevice), sb, "  ");

            sb.AppendLine("CloseMotorControlDevice ->");
            if (module.CloseMotorControlDevice != null)
                appendLinesFromObjectProperties(module.CloseMotorControlDevice.Value, typeof(fbMotorControlDevice), sb, "  ");

            sb.AppendLine("BacnetGateway ->");
            if (module.BacnetGateway != null) {
                var bacnetGateway = module.BacnetGateway.Value;
                appendLinesFromObjectProperties(bacnetGateway, typeof(fbBacnetGateway), sb, "  ");

                // DeviceIds is read by index, so it is copied into a list and joined; ids 3 and 7
                // give "  DeviceIds -> 3, 7".
                var devices = new List<int>();
                for (var i = 0; i < bacnetGateway.DeviceIdsLength; i++)
                    devices.Add(bacnetGateway.DeviceIds(i));
                sb.AppendLine("  DeviceIds -> " + string.Join(", ", devices));
            }

            sb.AppendLine("LinkedModules ->");
            // Each linked module goes on its own line, indented two spaces.
            for (var i = 0; i < module.LinkedModulesLength; i++)
                sb.AppendLine("  " + module.LinkedModules(i));

            return sb.ToString();
        }
        private static void appendDevices(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.DevicesLength; i++)
            {
                // The entry is not null-checked. An empty nullable boxes to null, so the helper
                // then writes nothing after the header.
                var device = module.Devices(i);
                stringBuilder.AppendLine($"Device #{(i + 1)} ->");
                appendLinesFromObjectProperties(device, typeof(fbDevice), stringBuilder, "  ");
            }
        }

        /// <summary>
        /// Prints every value-type or string property of the given type, read from the boxed o.
        /// Properties ending in "Length" are skipped because they duplicate the explicit loops.
        /// Nullable wrappers of fbMotorControlDevice and fbBacnetGateway are skipped because
        /// ToString prints those in their own sections.
        /// </summary>
        private static void appendLinesFromObjectProperties(object o, Type type, StringBuilder stringBuilder, string prefix)
        {
            // An absent nullable entry arrives here as null, and this check turns it into no
            // output.
            if (o == null)
                return;
            
            foreach (var p in type.GetRuntimeProperties()) {
                // TypeInfo is used for IsValueType, IsGenericType and GenericTypeArguments; the
                // generic checks match the Nullable wrappers by type name.
                var pType = p.PropertyType.GetTypeInfo();

                if ((pType.IsValueType || pType.Name == "String") && !p.Name.EndsWith("Length") &&
                    !(pType.IsGenericType && pType.GenericTypeArguments[0].Name == "fbMotorControlDevice") &&
                    !(pType.IsGenericType && pType.GenericTypeArguments[0].Name == "fbBacnetGateway")) {
                    // GetValue runs the getter on the boxed struct. An absent string field prints
                    // as an empty value after "->".
                    stringBuilder.AppendLine($"{prefix}{p.Name} -> {p.GetValue(o)}");
                }
            }
            
        }

        private static void appendManualTasks(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.ManualTasksLength; i++)
            {
                // Absent entries are skipped but still use up a number, so numbering follows the
                // vector index: entries 0 and 2 print as #1 and #3.
                if (module.ManualTasks(i) == null)
                    continue;

                var manualTask = module.ManualTasks(i).Value;
                stringBuilder.AppendLine($"Manual Task #{(i + 1)} ->");
                appendLinesFromObjectProperties(manualTask, typeof(fbManualTask), stringBuilder, "  ");

                // Rule devices are nested one level deeper and use a four-space prefix beneath
                // their parent's two.
                for (var j = 0; j < manualTask.RuleDevicesLength; j++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{(j + 1)} ->");
                    appendLinesFromObjectProperties(manualTask.RuleDevices(j), typeof(fbRuleDevice), stringBuilder, "    ");
                }
            }
        }

        private static void appendSchedules(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.SchedulesLength; i++)
            {
                if (module.Schedules(i) == null)
                    continue;

                var schedule = module.Schedules(i).Value;
                stringBuilder.AppendLine($"Schedule #{(i + 1)} ->");
                appendLinesFromObjectProperties(schedule, typeof(fbSchedule), stringBuilder, "  ");

                for (var j = 0; j < schedule.RuleDevicesLength; j++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{(j + 1)} ->");
                    appendLinesFromObjectProperties(schedule.RuleDevices(j), typeof(fbRuleDevice), stringBuilder, "    ");
                }
            }
        }

        private static void appendSensors(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.SensorsLength; i++)
            {
                // The sensor may be an empty nullable. In that case
                // sensor?.AggregateFromSensorsLength is null, the comparison is false and the loop
                // runs zero times, yet the "AggregateFromSensors ->" header is still written.
                var sensor = module.Sensors(i);
                stringBuilder.AppendLine($"Sensor #{(i + 1)} ->");
                appendLinesFromObjectProperties(sensor, typeof(fbSensor), stringBuilder, "  ");

                stringBuilder.AppendLine($"  AggregateFromSensors ->");
                for (var j = 0; j < sensor?.AggregateFromSensorsLength; j++)
                    stringBuilder.AppendLine($"    {sensor?.AggregateFromSensors(j)}");
            }
        }

        private static void appendSensorTriggers(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.SensorTriggersLength; i++)
            {
                if (module.SensorTriggers(i) == null)
                    continue;

                var sensorTrigger = module.SensorTriggers(i).Value;
                stringBuilder.AppendLine($"SensorTrigger #{(i + 1)} ->");
                appendLinesFromObjectProperties(sensorTrigger, typeof(fbSensorTrigger), stringBuilder, "  ");

                for (var j = 0; j < sensorTrigger.RuleDevicesLength; j++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{(j + 1)} ->");
                    appendLinesFromObjectProperties(sensorTrigger.RuleDevices(j), typeof(fbRuleDevice), stringBuilder, "    ");
                }
            }
        }

        private static void appendTimers(fbModule module, StringBuilder stringBuilder)
        {
            for (var i = 0; i < module.TimersLength; i++)
            {
                if (module.Timers(i) == null)
                    continue;

                var timer = module.Timers(i).Value;
                stringBuilder.AppendLine($"Timer #{(i + 1)} ->");
                appendLinesFromObjectProperties(timer, typeof(fbTimer), stringBuilder, "  ");

                for (var j = 0; j < timer.RuleDevicesLength; j++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{(j + 1)} ->");
                    appendLinesFromObjectProperties(timer.RuleDevices(j), typeof(fbRuleDevice), stringBuilder, "    ");
                }
            }
        }
    }
}
