/*
 * Models a named group of automation rules that belongs to a container and may also belong to a
 * folder and a room. It holds seven rule collections, and every query member skips rules whose
 * DeleteTimestamp is set, treating them as soft-deleted. HasRules reports whether any live rule of
 * any kind exists, and the GetRules methods lazily yield live rules that use a given sensor or
 * device. The List methods build dictionaries keyed by Guid from the sensors and devices that live
 * rules reference, so each entity appears once even when several rules use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Elnorex.Models.Operational
{
    public class RuleGroup : ApiEntity
    {
        /// <summary>
        /// Gives all seven rule collections an empty list, so HasRules and the List methods can
        /// read them on a newly built group without null checks.
        /// </summary>
        public RuleGroup()
        {
            DeviceSchedules = new List<DeviceSchedule>();
            DeviceSensorTriggers = new List<DeviceSensorTrigger>();
            DeviceTimers = new List<DeviceTimer>();
            SensorAlerts = new List<SensorAlert>();
            ManualTasks = new List<ManualTask>();
            CropSteeringPrograms = new List<CropSteeringProgram>();
            RuleScripts = new List<RuleScript>();
        }

        public int ContainerId { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public int? RuleGroupFolderId { get; set; }

        /// <summary>
        /// Reads the name through the RuleGroupFolder navigation property, so it is null whenever
        /// that property is null, even if RuleGroupFolderId has a value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Folder")]
        public string FolderName => RuleGroupFolder?.Name;

        public RuleGroupType RuleGroupType { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// Depends on RoomId alone, not on whether the Room navigation property is populated.
        /// </summary>
        public bool IsGroupInRoom => RoomId.HasValue ? true : false;

        /// <summary>
        /// Checks the seven collections in turn and returns true at the first one holding a live
        /// rule. For example, a soft-deleted schedule plus one live sensor alert gives true at the
        /// sensor-alert check, while a group whose rules are all soft-deleted reports false.
        /// </summary>
        public bool HasRules
        {
            get
            {
                if (this.DeviceSchedules.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.DeviceTimers.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.SensorAlerts.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.ManualTasks.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.CropSteeringPrograms.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                if (this.RuleScripts.Where(x => !x.DeleteTimestamp.HasValue).Any()) return true;
                return false;
            }
        }

        public virtual Container Container { get; set; }
        public virtual ICollection<DeviceSchedule> DeviceSchedules { get; set; }
        public virtual ICollection<DeviceSensorTrigger> DeviceSensorTriggers { get; set; }
        public virtual ICollection<DeviceTimer> DeviceTimers { get; set; }
        public virtual ICollection<SensorAlert> SensorAlerts { get; set; }
        public virtual ICollection<ManualTask> ManualTasks { get; set; }
        public virtual ICollection<CropSteeringProgram> CropSteeringPrograms { get; set; }
        public virtual ICollection<RuleScript> RuleScripts { get; set; }
        public virtual RuleGroupFolder RuleGroupFolder { get; set; }

        /// <summary>
        /// Lazily yields live sensor triggers whose Sensor has the given Guid, and nothing runs
        /// until the result is enumerated. A null or empty collection yields nothing, and only
        /// sensor triggers are searched, not sensor alerts or other rule kinds. Each trigger's
        /// Sensor is dereferenced without a check, so it must be loaded.
        /// </summary>
        public IEnumerable<DeviceSensorTrigger> GetRulesBySensorId(Guid sensorId)
        {
            if (DeviceSensorTriggers != null && DeviceSensorTriggers.Count() > 0)
            {
                foreach (var timer in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    if (timer.Sensor.Guid == sensorId)
                        yield return timer;
                }
            }
        }

        /// <summary>
        /// Lazily yields each live schedule, sensor trigger, timer and manual task whose primary
        /// Device matches, or whose live RuleDevices entries include the device. Each result pairs
        /// the rule's Id with the rule boxed as object. Results come grouped by kind in that order.
        /// Because the two conditions are joined with OR, a rule appears once even when the device
        /// is both its primary device and one of its rule devices. The Id alone does not say which
        /// kind a result is, so callers must inspect the object's runtime type.
        /// </summary>
        public IEnumerable<Tuple<int, object>> GetRulesByDeviceId(Guid deviceId)
        {
            if (DeviceSchedules != null && DeviceSchedules.Count() > 0)
            {
                foreach (var schedule in DeviceSchedules.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    // A soft-deleted RuleDevices link is ignored even when its device matches, so
                    // removing a device from a rule by soft-deleting the link also removes the
                    // rule from this result.
                    if (schedule.Device.Guid == deviceId || schedule.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue).Any(x => x.Device.Guid == deviceId))
                        yield return new Tuple<int, object>(schedule.Id, schedule);
                }
            }
            if (DeviceSensorTriggers != null && DeviceSensorTriggers.Count() > 0)
            {
                foreach (var sensorTrigger in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    if (sensorTrigger.Device.Guid == deviceId || sensorTrigger.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue).Any(x => x.Device.Guid == deviceId))
                        yield return new Tuple<int, object>(sensorTrigger.Id, sensorTrigger);
                }
            }
            if (DeviceTimers != null && DeviceTimers.Count() > 0)
            {
                foreach (var timer in DeviceTimers.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    if (timer.Device.Guid == deviceId || timer.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue).Any(x => x.Device.Guid == deviceId))
                        yield return new Tuple<int, object>(timer.Id, timer);
                }
            }
            if (ManualTasks != null && ManualTasks.Count() > 0)
            {
                foreach (var manualTask in ManualTasks.Where(x => !x.DeleteTimestamp.HasValue))
                {
                    if (manualTask.Device.Guid == deviceId || manualTask.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue).Any(x => x.Device.Guid == deviceId))
                        yield return new Tuple<int, object>(manualTask.Id, manualTask);
                }
            }
        }

        /// <summary>
        /// Only sensor triggers contribute to the result. Assigning through the indexer overwrites
        /// an existing entry instead of throwing, so a sensor used by several triggers is stored
        /// once under its Guid. Unlike GetRulesBySensorId, this method expects DeviceSensorTriggers
        /// to be non-null.
        /// </summary>
        public Dictionary<Guid, Sensor> ListSensors()
        {
            var ret = new Dictionary<Guid, Sensor>();
            foreach (var sensorTrigger in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                ret[sensorTrigger.Sensor.Guid] = sensorTrigger.Sensor;
            }
            return ret;
        }

        /// <summary>
        /// Collects the primary device of each live sensor trigger, timer, schedule and manual
        /// task, plus every device on their live RuleDevices links. Sensor alerts, crop-steering
        /// programs and rule scripts are not scanned. Entries with an existing Guid are
        /// overwritten, so the last rule visited supplies the stored instance. All four collections
        /// are expected to be non-null.
        /// </summary>
        public Dictionary<Guid, Device> ListDevices()
        {
            var ret = new Dictionary<Guid, Device>();
            foreach (var sensorTrigger in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                ret[sensorTrigger.Device.Guid] = sensorTrigger.Device;
                // The Any check only skips an empty list, while the Where below still filters out
                // soft-deleted links. Each rule's RuleDevices collection must be non-null.
                if (sensorTrigger.RuleDevices.Any())
                {
                    foreach (var rd in sensorTrigger.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                        ret[rd.Device.Guid] = rd.Device;
                }
            }
            foreach (var timer in DeviceTimers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                ret[timer.Device.Guid] = timer.Device;
                if (timer.RuleDevices.Any())
                {
                    foreach (var rd in timer.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                        ret[rd.Device.Guid] = rd.Device;
                }
            }
            foreach (var sched in DeviceSchedules.Where(x => !x.DeleteTimestamp.HasValue))
            {
                ret[sched.Device.Guid] = sched.Device;
                if (sched.RuleDevices.Any())
                {
                    foreach (var rd in sched.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                        ret[rd.Device.Guid] = rd.Device;
                }
            }
            foreach (var task in ManualTasks.Where(x => !x.DeleteTimestamp.HasValue))
            {
                ret[task.Device.Guid] = task.Device;
                if (task.RuleDevices.Any())
                {
                    foreach (var rd in task.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                        ret[rd.Device.Guid] = rd.Device;
                }
            }
            return ret;
        }
        /// <summary>
        /// Walks the same rules as ListDevices but keeps only devices whose IsShared is false.
        /// </summary>
        public Dictionary<Guid, Device> ListDevicesNotShared()
        {
            var ret = new Dictionary<Guid, Device>();
            foreach (var sensorTrigger in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                // A rule's primary device is also dropped when the device itself has a
                // DeleteTimestamp. A device reached through RuleDevices is filtered only by the
                // link's DeleteTimestamp and its own IsShared flag. So a soft-deleted unshared
                // device can still appear here if some live rule lists it as a rule device.
                if(!sensorTrigger.Device.IsShared && !sensorTrigger.Device.DeleteTimestamp.HasValue)
                    ret[sensorTrigger.Device.Guid] = sensorTrigger.Device;
                if (sensorTrigger.RuleDevices.Any())
                {
                    foreach (var rd in sensorTrigger.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (!rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var timer in DeviceTimers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (!timer.Device.IsShared && !timer.Device.DeleteTimestamp.HasValue)
                    ret[timer.Device.Guid] = timer.Device;
                if (timer.RuleDevices.Any())
                {
                    foreach (var rd in timer.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (!rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var sched in DeviceSchedules.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (!sched.Device.IsShared && !sched.Device.DeleteTimestamp.HasValue)
                    ret[sched.Device.Guid] = sched.Device;
                if (sched.RuleDevices.Any())
                {
                    foreach (var rd in sched.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (!rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var task in ManualTasks.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (!task.Device.IsShared && !task.Device.DeleteTimestamp.HasValue)
                    ret[task.Device.Guid] = task.Device;
                if (task.RuleDevices.Any())
                {
                    foreach (var rd in task.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (!rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Mirrors ListDevicesNotShared but keeps devices whose IsShared is true. It checks no
        /// device-level DeleteTimestamp, only the rule's and the link's. An unshared device with
        /// its own DeleteTimestamp that is reached only as a primary device appears in neither
        /// result.
        /// </summary>
        public Dictionary<Guid, Device> ListSharedDevices()
        {
            var ret = new Dictionary<Guid, Device>();
            foreach (var sensorTrigger in DeviceSensorTriggers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (sensorTrigger.Device.IsShared)
                    ret[sensorTrigger.Device.Guid] = sensorTrigger.Device;
                if (sensorTrigger.RuleDevices.Any())
                {
                    foreach (var rd in sensorTrigger.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var timer in DeviceTimers.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (timer.Device.IsShared)
                    ret[timer.Device.Guid] = timer.Device;
                if (timer.RuleDevices.Any())
                {
                    foreach (var rd in timer.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var sched in DeviceSchedules.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (sched.Device.IsShared)
                    ret[sched.Device.Guid] = sched.Device;
                if (sched.RuleDevices.Any())
                {
                    foreach (var rd in sched.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            foreach (var task in ManualTasks.Where(x => !x.DeleteTimestamp.HasValue))
            {
                if (task.Device.IsShared)
                    ret[task.Device.Guid] = task.Device;
                if (task.RuleDevices.Any())
                {
                    foreach (var rd in task.RuleDevices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (rd.Device.IsShared)
                            ret[rd.Device.Guid] = rd.Device;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Optional room link. IsGroupInRoom is derived from this value.
        /// </summary>
        public int? RoomId { get; set; }
        public virtual Room Room { get; set; }
    }
}
