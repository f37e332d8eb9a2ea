/*
 * Renders a decoded module buffer as indented text for troubleshooting. ToString prints the
 * module's own scalar and string fields first. It then walks sensors, devices, schedules, sensor
 * triggers, timers and manual tasks, followed by the optional motor-control and gateway tables,
 * always in that order. Each section uses one reflection helper that prints a struct's simple
 * properties as "Name -> value" lines under a prefix. Nested vectors are walked by hand, adding
 * two spaces of prefix per level. No state survives between calls; the only shared object is the
 * StringBuilder passed down.
 */
using System.Linq;
using System.Reflection;
using System.Text;

namespace Elnorex.Models.FlatBuffers.v3.Module
{
    public static class fbModuleExtensions
    {
        // *This is by no means complete* and there are no tests are for it, use it as needed.
        // Recursive methods and methods with arguments are excluded at the moment.
        public static string ToString(fbModule module)
        {
            var sb = new StringBuilder();
            var moduleType = typeof(fbModule);

            // The reflection pass skips vector counts and the two nested nullable tables, so those
            // are printed explicitly below under their own headers.
            appendLinesFromObjectProperties(module, moduleType, sb);

            appendSensors(module, sb);
            appendDevices(module, sb);
            appendSchedules(module, sb);
            appendSensorTriggers(module, sb);
            appendTimers(module, sb);
            appendManualTasks(module, sb);

            // The header is written even when the accessor returns null, so a header with nothing
            // under it means the table is absent.
            sb.AppendLine("OpenMotorControlDevice ->");
            if (module.OpenMotorControlDevice != null)
            {
                appendLinesFromObjectProperties(module.OpenMotorControlDevice.Value, typeof(fbMotorControlDevice),
                    sb, "  ");
            }

            sb.AppendLine("CloseMotorControlDevice ->");
            if (module.CloseMotorControlDevice != null)
            {
                appendLinesFromObjectProperties(module.CloseMotorControlDevice.Value, typeof(fbMotorControlDevice),
                    sb, "  ");
            }

            sb.AppendLine("BacnetGateway ->");
            if (module.BacnetGateway != null)
            {
                var bacnetGateway = module.BacnetGateway.Value;
                appendLinesFromObjectProperties(bacnetGateway, typeof(fbBacnetGateway), sb, "  ");

                // DeviceIds is a scalar vector reached through an indexed method, which reflection
                // does not visit. The ids are joined with commas, so an empty vector prints just
                // "DeviceIds -> ".
                var deviceIds = new System.Collections.Generic.List<int>();
                for (int i = 0; i < bacnetGateway.DeviceIdsLength; i++)
                {
                    deviceIds.Add(bacnetGateway.DeviceIds(i));
                }

                sb.AppendLine("  DeviceIds -> " + string.Join(", ", deviceIds));
            }

            sb.AppendLine("LinkedModules ->");
            for (int i = 0; i < module.LinkedModulesLength; i++)
            {
                // Each linked module is printed through its own ToString, one per line, with no
                // numbering.
                sb.AppendLine("  " + module.LinkedModules(i));
            }

            return sb.ToString();
        }

        private static void appendDevices(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.DevicesLength; i++)
            {
                var device = module.Devices(i);
                // Numbering is 1-based from the vector index, so index 0 prints as "Device #1".
                stringBuilder.AppendLine($"Device #{i + 1} ->");
                // If the element boxes to null, the helper returns early and the header stands
                // alone.
                appendLinesFromObjectProperties(device, typeof(fbDevice), stringBuilder, "  ");
            }
        }

        private static void appendLinesFromObjectProperties(object o, System.Type type, StringBuilder stringBuilder,
            string prefix = null)
        {
            // A Nullable<T> with no value boxes to null, which lets callers pass accessor results
            // straight in. One with a value boxes to the underlying struct, whose properties are
            // then read through the given type.
            if (o == null)
            {
                return;
            }

            foreach (PropertyInfo property in type.GetRuntimeProperties())
            {
                var propertyType = property.PropertyType.GetTypeInfo();

                // Only value types and strings are printed, so reference-type members such as the
                // ByteBuffer property are dropped. Enums print by name and bools as True or False.
                if (!propertyType.IsValueType && propertyType.Name != "String")
                {
                    continue;
                }

                // Ignore methods with params, this is getting silly.
                if (property.Name.EndsWith("Length"))
                {
                    continue;
                }

                // These checks drop nullable properties of fbMotorControlDevice and
                // fbBacnetGateway, which ToString prints as separate sections. Any other generic
                // value type still falls through and prints via its ToString.
                if (propertyType.IsGenericType && propertyType.GenericTypeArguments[0].Name ==
                    "fbMotorControlDevice")
                {
                    continue;
                }

                if (propertyType.IsGenericType && propertyType.GenericTypeArguments[0].Name == "fbBacnetGateway")
                {
                    continue;
                }

                // GetValue runs the FlatBuffers accessor, so absent fields show their schema
                // defaults, such as 0 or None. A null string interpolates as empty, giving "Name
                // -> ".
                stringBuilder.AppendLine($"{prefix}{property.Name} -> {property.GetValue(o)}");
            }
        }

        private static void appendManualTasks(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.ManualTasksLength; i++)
            {
                // A skipped null entry still uses up its index, so the numbering can show gaps,
                // for example #1 followed by #3.
                if (module.ManualTasks(i) == null)
                {
                    continue;
                }

                var task = module.ManualTasks(i).Value;
                stringBuilder.AppendLine($"Manual Task #{i + 1} ->");
                appendLinesFromObjectProperties(task, typeof(fbManualTask), stringBuilder, "  ");

                // Manual tasks carry rule devices only, with no setpoints, unlike schedules,
                // triggers and timers.
                for (int ri = 0; ri < task.RuleDevicesLength; ri++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{ri + 1} ->");

                    appendLinesFromObjectProperties(task.RuleDevices(ri), typeof(fbRuleDevice), stringBuilder,
                        "    ");
                }
            }
        }

        private static void appendSchedules(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.SchedulesLength; i++)
            {
                if (module.Schedules(i) == null)
                {
                    continue;
                }

                var schedule = module.Schedules(i).Value;
                stringBuilder.AppendLine($"Schedule #{i + 1} ->");
                appendLinesFromObjectProperties(schedule, typeof(fbSchedule), stringBuilder, "  ");

                // Rule devices are indented four spaces: two for the schedule and two more for the
                // item under its header.
                for (int ri = 0; ri < schedule.RuleDevicesLength; ri++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{ri + 1} ->");

                    appendLinesFromObjectProperties(schedule.RuleDevices(ri), typeof(fbRuleDevice), stringBuilder,
                        "    ");
                }

                for (int si = 0; si < schedule.SetpointsLength; si++)
                {
                    stringBuilder.AppendLine($"  Setpoint #{si + 1} ->");

                    var setpoint = schedule.Setpoints(si);
                    appendLinesFromObjectProperties(setpoint, typeof(fbScheduleSetpoint), stringBuilder, "    ");

                    // Because setpoint is nullable, RuleDevicesLength lifts to int?. Comparing
                    // with null yields false, so a missing setpoint skips the loop instead of
                    // throwing.
                    for (int sri = 0; sri < setpoint?.RuleDevicesLength; sri++)
                    {
                        stringBuilder.AppendLine($"    RuleDevice #{sri + 1} ->");

                        appendLinesFromObjectProperties(setpoint?.RuleDevices(sri), typeof(fbRuleDevice),
                            stringBuilder, "      ");
                    }
                }
            }
        }

        private static void appendSensors(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.SensorsLength; i++)
            {
                var sensor = module.Sensors(i);
                stringBuilder.AppendLine($"Sensor #{i + 1} ->");
                appendLinesFromObjectProperties(sensor, typeof(fbSensor), stringBuilder, "  ");

                // Sub-headers are written even for empty vectors, so every sensor shows the same
                // layout.
                stringBuilder.AppendLine("  AggregateFromSensors ->");
                for (int ai = 0; ai < sensor?.AggregateFromSensorsLength; ai++)
                {
                    stringBuilder.AppendLine("    " + sensor?.AggregateFromSensors(ai));
                }

                stringBuilder.AppendLine("  DliResetTimes ->");
                // Reset times get no numbered headers, so the properties of consecutive entries
                // run together at the same four-space indent.
                for (int ri = 0; ri < sensor?.DliResetTimesLength; ri++)
                {
                    appendLinesFromObjectProperties(sensor?.DliResetTimes(ri), typeof(fbDailyLightIntegralResetTime),
                        stringBuilder, "    ");
                }
            }
        }

        private static void appendSensorTriggers(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.SensorTriggersLength; i++)
            {
                if (module.SensorTriggers(i) == null)
                {
                    continue;
                }

                // Same layout as schedules: rule devices first, then setpoints, each with its own
                // rule devices nested one level deeper.
                var trigger = module.SensorTriggers(i).Value;
                stringBuilder.AppendLine($"SensorTrigger #{i + 1} ->");
                appendLinesFromObjectProperties(trigger, typeof(fbSensorTrigger), stringBuilder, "  ");

                for (int ri = 0; ri < trigger.RuleDevicesLength; ri++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{ri + 1} ->");

                    appendLinesFromObjectProperties(trigger.RuleDevices(ri), typeof(fbRuleDevice), stringBuilder,
                        "    ");
                }

                for (int si = 0; si < trigger.SetpointsLength; si++)
                {
                    stringBuilder.AppendLine($"  Setpoint #{si + 1} ->");

                    var setpoint = trigger.Setpoints(si);
                    appendLinesFromObjectProperties(setpoint, typeof(fbSensorTriggerSetpoint), stringBuilder,
                        "    ");

                    // The lifted comparison again ends the loop at once when the setpoint is null.
                    for (int sri = 0; sri < setpoint?.RuleDevicesLength; sri++)
                    {
                        stringBuilder.AppendLine($"    RuleDevice #{sri + 1} ->");

                        appendLinesFromObjectProperties(setpoint?.RuleDevices(sri), typeof(fbRuleDevice),
                            stringBuilder, "      ");
                    }
                }
            }
        }

        private static void appendTimers(fbModule module, StringBuilder stringBuilder)
        {
            for (int i = 0; i < module.TimersLength; i++)
            {
                if (module.Timers(i) == null)
                {
                    continue;
                }

                var timer = module.Timers(i).Value;
                stringBuilder.AppendLine($"Timer #{i + 1} ->");
                // Timers follow the trigger layout, with fbTimerSetpoint as the setpoint type.
                appendLinesFromObjectProperties(timer, typeof(fbTimer), stringBuilder, "  ");

                for (int ri = 0; ri < timer.RuleDevicesLength; ri++)
                {
                    stringBuilder.AppendLine($"  RuleDevice #{ri + 1} ->");

                    appendLinesFromObjectProperties(timer.RuleDevices(ri), typeof(fbRuleDevice), stringBuilder,
                        "    ");
                }

                for (int si = 0; si < timer.SetpointsLength; si++)
                {
                    stringBuilder.AppendLine($"  Setpoint #{si + 1} ->");

                    var setpoint = timer.Setpoints(si);
                    appendLinesFromObjectProperties(setpoint, typeof(fbTimerSetpoint), stringBuilder, "    ");

                    for (int sri = 0; sri < setpoint?.RuleDevicesLength; sri++)
                    {
                        stringBuilder.AppendLine($"    RuleDevice #{sri + 1} ->");

                        // Six spaces mark the third level: two for the timer, two for the setpoint
                        // and two for this rule device.
                        appendLinesFromObjectProperties(setpoint?.RuleDevices(sri), typeof(fbRuleDevice),
                            stringBuilder, "      ");
                    }
                }
            }
        }
    }
}
