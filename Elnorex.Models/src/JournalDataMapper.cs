/*
 * Converts data-warehouse sensor statistics, operational device state changes and journal notes
 * into API journal objects. GetJournalControllers builds a tree of controllers, modules, sensors
 * and devices. Sensor statistics are mapped first and always create fresh controllers. Device
 * state changes and notes then attach to a controller with a matching Guid or add a new one, and
 * each controller's time zone details come from the supplied containers.
 * GetJournalDataPointsForSensorStatisticses instead flattens statistics into one point per date
 * id, adding empty points for dates that only have notes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;
using ApiSensorStatistics = Elnorex.Models.Api.SensorStatistics;
using SensorStatistics = Elnorex.Models.DataWarehouse.SensorStatistics;
using DeviceStateChange = Elnorex.Models.Operational.DeviceStateChange;
using Container = Elnorex.Models.Operational.Container;

namespace Elnorex.Models
{
    public class JournalDataMapper : IJournalDataMapper
    {
        public ICollection<JournalController> GetJournalControllers(
            IEnumerable<SensorStatistics> sensorStatisticses,
            IEnumerable<DeviceStateChange> deviceStateChanges,
            IEnumerable<JournalNote> journalNotes,
            IEnumerable<Container> controllers)
        {
            // ToDictionary throws if controllers is null or holds duplicate Guids. Every
            // controller id met later must be present here, because getJournalController indexes
            // this dictionary directly.
            var controllersByGuid = controllers.ToDictionary(c => c.Guid, c => c);
            var apiControllers = new List<JournalController>();

            if (sensorStatisticses != null)
            {
                // Grouping by ControllerId yields each id once, so these controllers are created
                // without searching apiControllers. This loop must run before the lookups below,
                // which rely on finding them.
                foreach (var controllerGroup in sensorStatisticses.GroupBy(s => s.ControllerId))
                {
                    // The controller name comes from the last row of the group in input order, not
                    // from the container record.
                    var controller = getJournalController(
                        controllerGroup.Key,
                        controllerGroup.Last().ControllerName,
                        controllersByGuid);

                    addModulesToController(controllerGroup, controller);
                    apiControllers.Add(controller);
                }
            }

            if(deviceStateChanges != null)
            {
                foreach (var controllerGroup in deviceStateChanges.GroupBy(s => s.ControllerId))
                {
                    // This linear search reuses a controller already built from sensor statistics,
                    // so devices join the same tree instead of adding a second entry for that id.
                    var controller = apiControllers.FirstOrDefault(c => c.Id == controllerGroup.Key);
                    if (controller == null)
                    {
                        controller = getJournalController(
                            controllerGroup.Key,
                            controllerGroup.Last().ControllerName,
                            controllersByGuid);
                        apiControllers.Add(controller);
                    }
                    addModulesToController(controllerGroup, controller);
                }
            }

            if (journalNotes != null)
            {
                // Notes are keyed by their container's Guid, so they merge with the controllers
                // whose ControllerId equals that Guid.
                foreach (var controllerGroup in journalNotes.GroupBy(n => n.Container.Guid))
                {
                    var controller = apiControllers.FirstOrDefault(c => c.Id == controllerGroup.Key);
                    if (controller == null)
                    {
                        controller = getJournalController(
                            controllerGroup.Key,
                            controllerGroup.Last().Container.Name,
                            controllersByGuid);
                        apiControllers.Add(controller);
                    }

                    // This replaces the empty list set in getJournalController. Each controller id
                    // occurs once in this grouping, so no earlier notes are overwritten.
                    controller.Notes = controllerGroup.Select(JournalNoteResponse.CreateFromEntity).ToList();
                }
            }

            return apiControllers;
        }

        public IEnumerable<JournalDataPoint> GetJournalDataPointsForSensorStatisticses(
            IEnumerable<SensorStatistics> dwSensorStatisticses,
            ICollection<JournalNote> notes)
        {
            // Each value is a deferred Select, so mapping to the API type runs only when a data
            // point's statistics are enumerated. A null dwSensorStatisticses throws here, while
            // notes may be null.
            var apiSensorStatisticses = dwSensorStatisticses
                .GroupBy(s => s.DateId)
                .ToDictionary(g => g.Key, g => g.Select(getApiSensorStatistics));

            if (notes != null)
            {
                foreach (var note in notes)
                {
                    // A note on a date with no statistics still gets a data point, holding an
                    // empty statistics array, so the note is not dropped.
                    var dateId = Date.GetIdFromDateTime(note.Date);
                    if (!apiSensorStatisticses.ContainsKey(dateId))
                    {
                        apiSensorStatisticses.Add(dateId, new ApiSensorStatistics[0]);
                    }
                }
            }

            // The result is lazy, so data points and their note filters are rebuilt on every
            // enumeration. Points follow the dictionary's key order and are not sorted here. A
            // note matches only when its Date equals exactly the date rebuilt from the id.
            return apiSensorStatisticses.Keys.Select(
                k => new JournalDataPoint
                {
                    Date = Date.GetDateTimeFromId(k),
                    SensorStatisticses = apiSensorStatisticses[k],
                    Notes = (notes ?? new JournalNote[0]).Where(i => i.Date == Date.GetDateTimeFromId(k))
                        .Select(JournalNoteResponse.CreateFromEntity)
                });
        }

        /// <summary>
        /// Groups one module's changes by DeviceId. The last change in input order supplies the
        /// name and type, and every change in the group is copied in that same order. Devices are
        /// appended without looking for an existing device with the same id.
        /// </summary>
        private static void addDevicesToModule(IEnumerable<DeviceStateChange> deviceStateChanges, JournalModule module)
        {
            foreach (var deviceGroup in deviceStateChanges.GroupBy(s => s.DeviceId))
            {
                var lastDeviceStateChange = deviceGroup.Last();
                var device = new JournalDevice
                {
                    Id = deviceGroup.Key,
                    Name = lastDeviceStateChange.DeviceName,
                    DeviceType = lastDeviceStateChange.DeviceType,
                    StateChanges = new List<Api.DeviceStateChange>()
                };

                foreach (var deviceStateChange in deviceGroup.AsEnumerable())
                {
                    device.StateChanges.Add(getJournalDeviceStateChange(deviceStateChange));
                }

                module.Devices.Add(device);
            }
        }

        /// <summary>
        /// This overload is called only on controllers just created from sensor statistics, so it
        /// always creates modules. The device overload below reuses existing modules instead.
        /// </summary>
        private static void addModulesToController(IEnumerable<SensorStatistics> sensorStatisticses, JournalController controller)
        {
            foreach (var moduleGroup in sensorStatisticses.GroupBy(s => s.ModuleId))
            {
                var module = new JournalModule
                {
                    Id = moduleGroup.Key,
                    Name = moduleGroup.Last().ModuleName,
                    Sensors = new List<JournalSensor>(),
                    Devices = new List<JournalDevice>()
                };

                addSensorsToModule(moduleGroup, module);

                controller.Modules.Add(module);
            }
        }

        private static void addModulesToController(IEnumerable<DeviceStateChange> deviceStateChanges, JournalController controller)
        {
            foreach (var moduleGroup in deviceStateChanges.GroupBy(s => s.ModuleId))
            {
                // This finds a module already built from sensor statistics, so its devices sit
                // beside its sensors rather than in a duplicate module.
                var module = controller.Modules.FirstOrDefault(m => m.Id == moduleGroup.Key);
                if (module == null)
                {
                    module = new JournalModule
                    {
                        Id = moduleGroup.Key,
                        Name = moduleGroup.Last().ModuleName,
                        Sensors = new List<JournalSensor>(),
                        Devices = new List<JournalDevice>()
                    };
                    controller.Modules.Add(module);
                }

                addDevicesToModule(moduleGroup, module);
            }
        }

        private static void addSensorsToModule(IEnumerable<SensorStatistics> moduleGroup, JournalModule module)
        {
            // The last statistics row supplies the sensor metadata. Both Metric and
            // DataPointMetric are filled from its DataPointMetric.
            foreach (var sensorGroup in moduleGroup.GroupBy(s => s.SensorId))
            {
                var lastStats = sensorGroup.Last();
                var sensor = new JournalSensor
                {
                    Id = sensorGroup.Key,
                    Name = lastStats.SensorName,
                    ParticleSensor = lastStats.ParticleSensor,
                    Metric = lastStats.DataPointMetric,
                    UnitOfMeasure = lastStats.UnitOfMeasure,
                    DataPointMetric = lastStats.DataPointMetric,
                    Statistics = new List<JournalSensorStatistics>()
                };

                // Each row in the group becomes one statistics entry, kept in input order.
                foreach (var stats in sensorGroup.AsEnumerable())
                {
                    sensor.Statistics.Add(getJournalSensorStatistics(stats));
                }

                module.Sensors.Add(sensor);
            }
        }

        /// <summary>
        /// This produces the flat per-date form used by data points. ModuleId and SensorId are kept
        /// because rows from many sensors share one date.
        /// </summary>
        private static ApiSensorStatistics getApiSensorStatistics(Models.DataWarehouse.SensorStatistics s)
        {
            var apiStatistics = new ApiSensorStatistics
            {
                ModuleId = s.ModuleId,
                SensorId = s.SensorId,
                SensorName = s.SensorName,
                Metric = s.DataPointMetric,
                UnitOfMeasure = s.UnitOfMeasure,
                ParticleSensor = s.ParticleSensor,
                Min = s.MinValue,
                Max = s.MaxValue,
                Avg = s.AvgValue,
                DayMin = s.DayMinValue,
                DayMax = s.DayMaxValue,
                DayAvg = s.DayAvgValue,
                NightMin = s.NightMinValue,
                NightMax = s.NightMaxValue,
                NightAvg = s.NightAvgValue
            };

            return apiStatistics;
        }

        private static JournalController getJournalController(
            Guid controllerId, 
            string controllerName, 
            IReadOnlyDictionary<Guid, Container> controllersByGuid)
        {
            // The indexer throws KeyNotFoundException when the id has no matching container. Time
            // zone data comes from the container, while the name comes from the caller.
            var controllerDetails = controllersByGuid[controllerId];
            var controller = new JournalController
            {
                Id = controllerId,
                Name = controllerName,
                TimeZoneId = controllerDetails.TimeZoneId,
                TimeZoneOffset = controllerDetails.TimeZoneOffset,
                TimeZoneObservesDaylightSaving = controllerDetails.TimeZoneObservesDaylightSaving,
                Modules = new List<JournalModule>(),
                Notes = new List<JournalNoteResponse>()
            };

            return controller;
        }

        private static Api.DeviceStateChange getJournalDeviceStateChange(Elnorex.Models.Operational.DeviceStateChange deviceStateChange)
        {
            var sensor = new Api.DeviceStateChange
            {
                IsActive = deviceStateChange.IsActive,
                IsManual = deviceStateChange.IsManual,
                Throttle = deviceStateChange.Throttle,
                DateTime = deviceStateChange.DateTime
            };

            return sensor;
        }

        private static JournalSensorStatistics getJournalSensorStatistics(Models.DataWarehouse.SensorStatistics sensorStatistics)
        {
            // A null IsDaytime marks a whole-day row. For example, null gives TwentyFourHours,
            // true gives Day and false gives Night.
            var timeOfDay = DayNightOption.TwentyFourHours;
            if (sensorStatistics.IsDaytime.HasValue)
            {
                timeOfDay = sensorStatistics.IsDaytime.Value ? DayNightOption.Day : DayNightOption.Night;
            }

            var statistics = new JournalSensorStatistics
            {
                DateTime = Date.GetDateTimeFromId(sensorStatistics.DateId, sensorStatistics.TimeId.GetValueOrDefault()),
                TimeOfDay = timeOfDay,
                Min = sensorStatistics.MinValue,
                Avg = sensorStatistics.AvgValue,
                Max = sensorStatistics.MaxValue,
                DayMin = sensorStatistics.DayMinValue,
                DayAvg = sensorStatistics.DayAvgValue,
                DayMax = sensorStatistics.DayMaxValue,
                NightMin = sensorStatistics.NightMinValue,
                NightAvg = sensorStatistics.NightAvgValue,
                NightMax = sensorStatistics.NightMaxValue
            };

            return statistics;
        }
    }
}
