/*
 * Builds a controller → module → sensor/device tree of journal objects from flat database rows,
 * and renders each reading or device state change as a comma-separated string. GetControllers
 * builds the tree from sensor rows first and then merges device rows into it by controller and
 * module id. GetSensorData and GetDeviceData group statistics or state changes by controller, then
 * module, then sensor or device, and each row becomes one string. Suffixes and value conversion go
 * through the injected converter, the only instance state, so the public methods can be called in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elnorex.Core;
using Elnorex.Models.Api.v2;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping
{
    public class JournalDataMapper : IJournalDataMapper
    {
        /// <summary>
        /// Supplies sensor suffixes and converted values; it is the only field and is set only in
        /// the constructor.
        /// </summary>
        readonly ISensorReadingConverter _sensorReadingConverter;

        public JournalDataMapper(ISensorReadingConverter sensorReadingConverter)
        {
            _sensorReadingConverter = sensorReadingConverter;
        }

        /// <summary>
        /// Expects both sequences to be non-null, because there is no null check before the GroupBy
        /// calls.
        /// </summary>
        public ICollection<JournalController> GetControllers(IEnumerable<JournalControllerSensor> sensors, IEnumerable<JournalControllerDevice> devices)
        {
            // Sensors must be processed first: the device step finds existing controllers and
            // modules by Id and adds new ones only when that Id is missing.
            var journalControllers = getJournalControllersWithSensors(sensors);

            appendDevicesToJournalControllers(devices, journalControllers);

            return journalControllers;
        }

        public ICollection<JournalController> GetDeviceData(IEnumerable<DeviceStateChange> deviceStateChanges)
        {
            var journalControllers = new List<JournalController>();

            // A null input gives an empty list rather than an exception, as in GetSensorData.
            if (deviceStateChanges == null)
            {
                return journalControllers;
            }

            var controllerGroups = deviceStateChanges.GroupBy(s => s.ControllerId);

            foreach (var controllerGroup in controllerGroups)
            {
                var journalController = journalControllers.FirstOrDefault(c => c.Id == controllerGroup.Key);

                if (journalController == null)
                {
                    // The name comes from the last row of the group in input order, so rows with
                    // names "A" then "B" for one id give "B".
                    journalController = getJournalController(controllerGroup.Key, controllerGroup.Last().ControllerName);

                    journalControllers.Add(journalController);
                }

                addModulesToController(controllerGroup, journalController);
            }

            return journalControllers;
        }

        public ICollection<JournalController> GetSensorData(IEnumerable<SensorStatistics> sensorStatisticses, bool includeHourly)
        {
            var journalControllers = new List<JournalController>();

            if (sensorStatisticses == null)
            {
                return journalControllers;
            }

            var controllerGroups = sensorStatisticses.GroupBy(s => s.ControllerId);

            foreach (var controllerGroup in controllerGroups)
            {
                // Grouping is by ControllerId alone, so each id yields exactly one controller here
                // and its name is taken from the last row.
                var journalController = getJournalController(controllerGroup.Key, controllerGroup.Last().ControllerName);

                addModulesToController(controllerGroup, journalController, includeHourly);

                journalControllers.Add(journalController);
            }

            return journalControllers;
        }

        /// <summary>
        /// Modules are grouped by ModuleId only, and each group adds a new module whose name comes
        /// from its last row.
        /// </summary>
        void addModulesToController(IEnumerable<SensorStatistics> sensorStatisticses, JournalController controller, bool includeHourly)
        {
            var moduleGroups = sensorStatisticses.GroupBy(s => s.ModuleId);

            foreach (var moduleGroup in moduleGroups)
            {
                var journalModule = getJournalModule(moduleGroup.Key, moduleGroup.Last().ModuleName);

                addSensorsToModule(moduleGroup, journalModule, includeHourly);

                controller.Modules.Add(journalModule);
            }
        }

        /// <summary>
        /// Unlike the sensor overload, this looks up an existing module by Id before creating one,
        /// so devices are attached to it.
        /// </summary>
        static void addModulesToController(IEnumerable<DeviceStateChange> deviceStateChanges, JournalController controller)
        {
            var moduleGroups = deviceStateChanges.GroupBy(s => s.ModuleId);

            foreach (var moduleGroup in moduleGroups)
            {
                var journalModule = controller.Modules.FirstOrDefault(c => c.Id == moduleGroup.Key);

                if (journalModule == null)
                {
                    journalModule = getJournalModule(moduleGroup.Key, moduleGroup.Last().ModuleName);

                    controller.Modules.Add(journalModule);
                }

                addDevicesToModule(moduleGroup, journalModule);
            }
        }

        void addSensorsToModule(IEnumerable<SensorStatistics> moduleGroup, JournalModule module, bool includeHourly)
        {
            // The key includes name, sensor type, unit and metric as well as SensorId, so one
            // SensorId seen with two units gives two JournalSensor entries with the same Id.
            var sensorGroups = moduleGroup.GroupBy(s => new
            {
                s.SensorId,
                s.SensorName,
                s.ParticleSensor,
                s.UnitOfMeasure,
                s.DataPointMetric
            });

            foreach (var sensorGroup in sensorGroups)
            {
                var journalSensor = new JournalSensor
                {
                    Id = sensorGroup.Key.SensorId,
                    Name = sensorGroup.Key.SensorName,
                    Suffix = _sensorReadingConverter.GetSuffix(sensorGroup.Key.ParticleSensor,
                                                               sensorGroup.Key.UnitOfMeasure,
                                                               sensorGroup.Key.DataPointMetric),
                    DataPoints = new List<string>()
                };

                // Data points keep the order of the input rows; there is one string per statistics
                // row.
                foreach (var sensorStatistics in sensorGroup.AsEnumerable())
                {
                    journalSensor.DataPoints.Add(getDataPoint(sensorStatistics, includeHourly));
                }

                module.Sensors.Add(journalSensor);
            }
        }

        /// <summary>
        /// Groups are keyed on id and name together, so one ControllerId seen with two names forms
        /// two groups. The second group finds the controller made by the first through the Id
        /// lookup and merges into it.
        /// </summary>
        static void appendDevicesToJournalControllers(IEnumerable<JournalControllerDevice> devices, ICollection<JournalController> journalControllers)
        {
            var controllerGroups = devices.GroupBy(c => new {c.ControllerId, c.ControllerName});

            foreach (var controllerGroup in controllerGroups)
            {
                var journalController = journalControllers.FirstOrDefault(c => c.Id == controllerGroup.Key.ControllerId);

                if (journalController == null)
                {
                    journalController = getJournalController(controllerGroup.Key.ControllerId, controllerGroup.Key.ControllerName);

                    journalControllers.Add(journalController);
                }

                var moduleGroups = controllerGroup.GroupBy(c => new {c.ModuleId, c.ModuleName});

                foreach (var moduleGroup in moduleGroups)
                {
                    var journalModule = journalController.Modules.FirstOrDefault(m => m.Id == moduleGroup.Key.ModuleId);

                    if (journalModule == null)
                    {
                        journalModule = getJournalModule(moduleGroup.Key.ModuleId, moduleGroup.Key.ModuleName);

                        journalController.Modules.Add(journalModule);
                    }

                    var deviceGroups = moduleGroup.GroupBy(m => new {m.DeviceId, m.DeviceName});

                    foreach (var deviceGroup in deviceGroups)
                    {
                        // Devices built here get only Id and Name, with no state list, and are
                        // appended without checking whether the module already holds that device.
                        var journalDevice = new JournalDevice {Id = deviceGroup.Key.DeviceId, Name = deviceGroup.Key.DeviceName};

                        journalModule.Devices.Add(journalDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Converts one value using the unit, metric and sensor type of the same row, and passes a
        /// fixed false flag to the converter.
        /// </summary>
        decimal? getConvertedValue(decimal? value, SensorStatistics sensorStatistics)
        {
            var particleSensor = sensorStatistics.ParticleSensor;
            var unitOfMeasure = sensorStatistics.UnitOfMeasure;
            var dataPointMetric = sensorStatistics.DataPointMetric;

            return _sensorReadingConverter.GetConvertedValue(value, particleSensor, unitOfMeasure, dataPointMetric, false);
        }

        static void addDevicesToModule(IEnumerable<DeviceStateChange> deviceStateChanges, JournalModule module)
        {
            // Devices are keyed on id and name together, so a rename within the input splits one
            // device into two entries.
            var deviceGroups = deviceStateChanges.GroupBy(s => new {s.DeviceId, s.DeviceName});

            foreach (var deviceGroup in deviceGroups)
            {
                var journalDevice = new JournalDevice
                {
                    Id = deviceGroup.Key.DeviceId,
                    Name = deviceGroup.Key.DeviceName,
                    DeviceStates = new List<string>()
                };

                foreach (var deviceStateChange in deviceGroup.AsEnumerable())
                {
                    journalDevice.DeviceStates.Add(getDeviceState(deviceStateChange));
                }

                module.Devices.Add(journalDevice);
            }
        }

        /// <summary>
        /// Produces "timestamp,active,manual,value". For example, with IsActive true, IsManual
        /// null, an empty BacnetValue and a Throttle of 50, the result is "ts,1,0,50".
        /// </summary>
        static string getDeviceState(DeviceStateChange deviceStateChange)
        {
            var unixTimestamp = DateTimeProvider.GetUnixTimestamp(deviceStateChange.DateTime);

            var isActive = Convert.ToInt32(deviceStateChange.IsActive);

            // A missing IsManual is written as 0.
            var isManual = deviceStateChange.IsManual.GetValueOrDefault() ? 1 : 0;

            var throttle = deviceStateChange.Throttle;
            string bacnetValue = deviceStateChange.BacnetValue;
            // A non-empty BACnet value takes precedence over the throttle. If neither is present,
            // the last field is left empty, giving "ts,1,0,".
            var bacnetOrThrottle = !string.IsNullOrEmpty(bacnetValue)
                ? bacnetValue
                : throttle.HasValue ? throttle.GetValueOrDefault().ToString() : null;

            return $"{unixTimestamp},{isActive},{isManual},{bacnetOrThrottle}";
        }

        static JournalController getJournalController(Guid controllerId, string controllerName)
        {
            return new JournalController
            {
                Id = controllerId,
                Name = controllerName,
                Modules = new List<JournalModule>()
            };
        }

        /// <summary>
        /// Each controller/module/sensor group creates fresh objects with no lookup; these sensors
        /// get no DataPoints list because they only describe the tree.
        /// </summary>
        List<JournalController> getJournalControllersWithSensors(IEnumerable<JournalControllerSensor> sensors)
        {
            var journalControllers = new List<JournalController>();

            var controllerGroups = sensors.GroupBy(c => new {c.ControllerId, c.ControllerName});

            foreach (var controllerGroup in controllerGroups)
            {
                var journalController = getJournalController(controllerGroup.Key.ControllerId, controllerGroup.Key.ControllerName);

                var moduleGroups = controllerGroup.GroupBy(c => new { c.ModuleId, c.ModuleName });

                foreach (var moduleGroup in moduleGroups)
                {
                    var journalModule = getJournalModule(moduleGroup.Key.ModuleId, moduleGroup.Key.ModuleName);

                    var sensorGroups = moduleGroup.GroupBy(m => new {m.SensorId, m.SensorName, m.ParticleSensor, m.UnitOfMeasure, m.Metric});

                    foreach (var sensorGroup in sensorGroups)
                    {
                        var suffix = _sensorReadingConverter.GetSuffix(sensorGroup.Key.ParticleSensor,
                                                                       sensorGroup.Key.UnitOfMeasure,
                                                                       sensorGroup.Key.Metric);

                        var journalSensor = new JournalSensor {Id = sensorGroup.Key.SensorId, Name = sensorGroup.Key.SensorName, Suffix = suffix};

                        journalModule.Sensors.Add(journalSensor);
                    }

                    journalController.Modules.Add(journalModule);
                }

                journalControllers.Add(journalController);
            }

            return journalControllers;
        }

        /// <summary>
        /// Both child lists start empty so callers can Add to them directly without null checks.
        /// </summary>
        static JournalModule getJournalModule(Guid id, string name)
        {
            return new JournalModule
            {
                Id = id,
                Name = name,
                Sensors = new List<JournalSensor>(),
                Devices = new List<JournalDevice>()
            };
        }

        string getDataPoint(SensorStatistics sensorStatistics, bool includeHourly)
        {
            // Written as an int: None when IsDaytime is missing, otherwise Day or Night.
            var dayNightOption = DayNightOption.None;

            if (sensorStatistics.IsDaytime.HasValue)
            {
                dayNightOption = sensorStatistics.IsDaytime.Value ? DayNightOption.Day : DayNightOption.Night;
            }

            // An explicit Timestamp wins. Otherwise the time is rebuilt from DateId and TimeId,
            // with a missing TimeId treated as 0.
            var unixTimestamp = !sensorStatistics.Timestamp.HasValue
                ? DateTimeProvider.GetUnixTimestamp(Date.GetDateTimeFromId(sensorStatistics.DateId,
                                                                              sensorStatistics.TimeId.GetValueOrDefault()))
                : DateTimeProvider.GetUnixTimestamp(sensorStatistics.Timestamp.Value);

            var minValue = getConvertedValue(sensorStatistics.MinValue, sensorStatistics);

            var avgValue = getConvertedValue(sensorStatistics.AvgValue, sensorStatistics);

            var maxValue = getConvertedValue(sensorStatistics.MaxValue, sensorStatistics);

            // Null converted values interpolate as empty fields. For example, min 1.5, avg null
            // and max 3 give "ts,1,1.5,,3".
            var hourlyCsv = $"{unixTimestamp},{(int) dayNightOption},{minValue},{avgValue},{maxValue}";

            // Hourly output stops at these 5 fields.
            if (includeHourly)
            {
                return hourlyCsv;
            }

            var dayMinValue = getConvertedValue(sensorStatistics.DayMinValue, sensorStatistics);

            var dayAvgValue = getConvertedValue(sensorStatistics.DayAvgValue, sensorStatistics);

            var dayMaxValue = getConvertedValue(sensorStatistics.DayMaxValue, sensorStatistics);

            var nightMinValue = getConvertedValue(sensorStatistics.NightMinValue, sensorStatistics);

            var nightAvgValue = getConvertedValue(sensorStatistics.NightAvgValue, sensorStatistics);

            var nightMaxValue = getConvertedValue(sensorStatistics.NightMaxValue, sensorStatistics);

            // Non-hourly output adds six more fields, day min/avg/max then night min/avg/max, for
            // 11 fields in all.
            hourlyCsv += $",{dayMinValue},{dayAvgValue},{dayMaxValue},{nightMinValue},{nightAvgValue},{nightMaxValue}";

            return hourlyCsv;
        }
    }
}
