/*
 * Room entity that holds its own settings and navigation collections, and derives container-wide
 * values from the containers it reaches. GetContainersInRoom collects the room's own container and
 * the containers of its live devices, sensors and default containers. It drops deleted ones and
 * stores the result in _containerCache on its first call. The day-time, time-zone, inline-dosing,
 * out-of-service and controller helpers all read that cached list, so they see the room's links as
 * they stood at that first call. Most of the other helpers skip entries whose DeleteTimestamp is
 * set.
 */
using Elnorex.Models.Operational.Setpoint;
using Elnorex.Models.Operational.SetpointPrograms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;


namespace Elnorex.Models.Operational
{
    public class Room : ApiEntity, INamedEntity
    {
        /// <summary>
        /// Every collection listed here starts empty and Status starts at Idle, so a new room can
        /// be filled without null checks. UserTasks and DefaultRoomContainers are not created here
        /// and stay null until they are assigned.
        /// </summary>
        public Room()
        {
            _containerCache = null;

            Devices = new List<Device>();
            Sensors = new List<Sensor>();
            ChildRooms = new List<Room>();
            Blueprints = new List<Blueprint>();
            RuleGroups = new List<RuleGroup>();
            RuleGroupFolders = new List<RuleGroupFolder>();
            Dashboards = new List<Dashboard>();
            SetPointValues = new List<SetPointEntry>();
            ScheduleSetPointEntries = new List<ScheduleSetPointEntry>();
            SensorTriggerPrograms = new List<SensorTriggerProgram>();
            SchedulePrograms = new List<ScheduleProgram>();
            TimerPrograms = new List<TimerProgram>();
            Status = RoomStatus.Idle;
            ReferenceSensorEntities = new List<ReferenceSensorEntity>();
            AdvancedRulesPrograms = new List<AdvancedRulesProgram>();
            CropRuns = new List<CropRun>();
            SetpointScheduleDailies = new List<SetpointScheduleDaily>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public int SortId { get; set; }
        public RoomStatus Status { get; set; }
        public string NoticeMessage { get; set; }
        public int BluePrintId { get; set; }
        public RoomGroupType GroupType { get; set; }

        public decimal AreaSqrft { get; set; }
        public decimal? SingleLightArea { get; set; }
        public int? NumberOfLights { get; set; }

        public RoomUsage UsageType { get; set; }

        /// <summary>
        /// Room that is contained in the room (ie. a grid cube inside a grid)
        /// </summary>
        public int? ParentRoomId { get; set; }
        public virtual Room ParentRoom { get; set; }

        /// <summary>
        /// Container that is part of that room
        /// </summary>
        public int? ContainerId { get; set; }
        public virtual Container Container { get; set; }

        /// <summary>
        /// A positive AreaSqrft always wins. Otherwise the area is lights times per-light area:
        /// AreaSqrft 0, SingleLightArea 16 and NumberOfLights 10 give 160. If either of those two
        /// is missing, the result is 0.
        /// </summary>
        public decimal CalculatedAreaSqrft
        {
            get
            {
                if(AreaSqrft > 0)
                {
                    return AreaSqrft;
                }

                if (NumberOfLights.HasValue)
                {
                    if (SingleLightArea.HasValue)
                    {
                        return SingleLightArea.Value * NumberOfLights.Value;
                    }
                }

                return 0;
            }
        }


        public TimeSpan? DayStartTime { get; set; }
        public TimeSpan? DayEndTime { get; set; }

        /// <summary>
        /// More than one container means true and none means false. A single container gives false
        /// only when it is the room's own ContainerId. A single container that comes only from a
        /// device, sensor or default link gives true.
        /// </summary>
        public bool IsMultiControlerRoom
        {
            get
            {
                var containers = GetContainersInRoom();

                if (containers.Count() > 1)
                {
                    return true;
                }

                if (containers.Count() == 0)
                {
                    return false;
                }
                // The HasValue test stops a null ContainerId from matching a container whose Id is
                // 0 through GetValueOrDefault.
                if (
                    containers.First().Id == ContainerId.GetValueOrDefault() &&
                    ContainerId.HasValue
                    )
                {
                    return false;
                }

                return true;
            }
        }

        // nav props
        public int OrganizationId { get; set; }
        public virtual Organization Organization { get; set; }

        public virtual ICollection<Device> Devices { get; set; }
        public virtual ICollection<Sensor> Sensors { get; set; }
        public virtual ICollection<UserTask> UserTasks { get; set; }
        public virtual ICollection<Room> ChildRooms { get; set; }
        public virtual ICollection<Blueprint> Blueprints { get; set; }
        public virtual ICollection<RuleGroup> RuleGroups { get; set; }
        public virtual ICollection<RuleGroupFolder> RuleGroupFolders { get; set; }
        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<SetPointEntry> SetPointValues { get; set; }
        public virtual ICollection<ScheduleSetPointEntry> ScheduleSetPointEntries { get; set; }
        public virtual ICollection<SetpointScheduleDaily> SetpointScheduleDailies { get; set; }
        public virtual ICollection<SensorTriggerProgram> SensorTriggerPrograms { get; set; }
        public virtual ICollection<ScheduleProgram> SchedulePrograms { get; set; }
        public virtual ICollection<TimerProgram> TimerPrograms { get; set; }
        public virtual ICollection<ReferenceSensorEntity> ReferenceSensorEntities { get; set; }
        public virtual ICollection<AdvancedRulesProgram> AdvancedRulesPrograms { get; set; }
        public virtual ICollection<CropRun> CropRuns { get; set; }

        public virtual ICollection<Container> DefaultRoomContainers { get; set; }

        /// <summary>
        /// Once filled, this cache is never cleared by this class, so later changes to Devices,
        /// Sensors, Container or DefaultRoomContainers on the same instance are not reflected.
        /// </summary>
        private List<Container> _containerCache = null; // used with GetContainersInRoom method to reduce DB access

        #region methods

        /// <summary>
        /// Returns the first live schedule setpoint entry whose RoomId matches this room's Id, or
        /// null if there is none.
        /// </summary>
        public ScheduleSetPointEntry GetScheduleSetPoint()
        {
            return ScheduleSetPointEntries.FirstOrDefault(x =>
                    !x.DeleteTimestamp.HasValue &&
                    x.RoomId == Id
                    );
        }

        /// <summary>
        /// Returns null when no undeleted blueprint is in the Active state. If several qualify, the
        /// first in collection order is returned.
        /// </summary>
        public Blueprint GetActiveBlueprint()
        {
            return Blueprints.FirstOrDefault(x =>
                    !x.DeleteTimestamp.HasValue &&
                    x.State == BlueprintState.Active
                    );
        }

        /// <summary>
        /// The dictionary is keyed by container Id, so a container reached through several devices
        /// or sensors is added only once. The first entry added for an Id is kept.
        /// </summary>
        public IEnumerable<Container> GetContainersInRoom()
        {
            if (_containerCache != null)
            {
                return _containerCache.AsEnumerable();
            }

            var dict = new Dictionary<int, Container>();

            // The room's own container is added without a deleted check. The final filter below
            // removes it if it is deleted.
            if (Container != null)
            {
                dict.Add(ContainerId.Value, Container);
            }

            if (Devices != null)
            {
                if(Devices.Any())
                {
                    foreach (var entity in Devices.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        // A live device whose module is deleted contributes no container.
                        if (!entity.Module.DeleteTimestamp.HasValue)
                        {
                            var container = entity.Module.Container;

                            if (!dict.ContainsKey(container.Id))
                            {
                                if (!container.DeleteTimestamp.HasValue)
                                {
                                    dict.Add(container.Id, container);
                                }
                            }
                        }
                    }
                }
            }

            //looping through the sensor first to get the containers that do not exist in the devices (ex: Norrorex containers)
            if (Sensors != null)
            {
                if(Sensors.Any())
                {
                    foreach (var entity in Sensors.Where(x => !x.DeleteTimestamp.HasValue))
                    {
                        if (!entity.Module.DeleteTimestamp.HasValue)
                        {
                            var container = entity.Module.Container;

                            if (!dict.ContainsKey(container.Id))
                            {
                                if (!container.DeleteTimestamp.HasValue)
                                {
                                    dict.Add(container.Id, container);
                                }
                            }
                        }
                    }
                }
            }

            // Default containers are added last and only for Ids not already present. Deleted ones
            // are skipped here.
            if(DefaultRoomContainers != null)
            {
                foreach(var container in DefaultRoomContainers.Where(c => !c.DeleteTimestamp.HasValue))
                {
                    if(!dict.ContainsKey(container.Id))
                    {
                        dict.Add(container.Id, container);
                    }
                }
            }

            // This last pass drops any deleted container that got past the earlier checks, which
            // here can only be the room's own container.
            _containerCache = dict.Values.Where(x => !x.DeleteTimestamp.HasValue).ToList();
            return _containerCache.AsEnumerable();
        }

        /// <summary>
        /// Includes a rule group when it is undeleted and either has no folder or its folder is
        /// undeleted. Groups inside a deleted folder are left out even when they themselves are
        /// live.
        /// </summary>
        public IEnumerable<Guid> GetRuleGroupsGuids()
        {
            var results = new List<Guid>();

            foreach (var rg in RuleGroups)
            {
                if (!rg.DeleteTimestamp.HasValue)
                {
                    if (rg.RuleGroupFolder == null || (rg.RuleGroupFolder != null && !rg.RuleGroupFolder.DeleteTimestamp.HasValue))
                    {
                        results.Add(rg.Guid);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// The filter is lazy: it runs each time the result is enumerated, against the collection's
        /// contents at that moment. A sensor is excluded when either it or its module is deleted.
        /// </summary>
        public IEnumerable<Sensor> GetSensorsClean()
        {
            return Sensors.Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue);
        }

        /// <summary>
        /// Same lazy filter as GetSensorsClean, applied to Devices.
        /// </summary>
        public IEnumerable<Device> GetDevicesClean()
        {
            return Devices.Where(x => !x.DeleteTimestamp.HasValue && !x.Module.DeleteTimestamp.HasValue);
        }

        /// <summary>
        /// Gets the earliest start time if it is time based
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetDayStartTime()
        {
            // An explicit DayStartTime always wins. Otherwise the earliest container start is
            // used: containers starting at 06:00 and 05:30 give 05:30.
            if (DayStartTime.HasValue)
            {
                return DayStartTime.Value;
            }
            TimeSpan? smallest = null;
            foreach (var container in GetContainersInRoom())
            {
                var val = container.DayStartTime;

                if (!smallest.HasValue)
                {
                    smallest = val;
                    continue;
                }

                if (val < smallest)
                {
                    smallest = val;
                }
            }
            // With no DayStartTime and no containers, smallest stays null and .Value throws
            // InvalidOperationException.
            return smallest.Value;
        }

        /// <summary>
        /// An explicit DayEndTime wins. Otherwise the variable smallest keeps the latest container
        /// end: 18:00 and 20:00 give 20:00. With neither a DayEndTime nor any container, .Value
        /// throws InvalidOperationException.
        /// </summary>
        public TimeSpan GetDayEndTime()
        {
            if (DayEndTime.HasValue)
            {
                return DayEndTime.Value;
            }
            TimeSpan? smallest = null;
            foreach (var container in GetContainersInRoom())
            {
                var val = container.DayEndTime;

                if (!smallest.HasValue)
                {
                    smallest = val;
                    continue;
                }

                if (val > smallest)
                {
                    smallest = val;
                }
            }
            return smallest.Value;
        }

        /// <summary>
        /// Takes the time zone of the first cached container. First() throws
        /// InvalidOperationException when the room has no containers; the two methods below behave
        /// the same way.
        /// </summary>
        public string GetTimeZonId()
        {
            return GetContainersInRoom().First().TimeZoneId;
        }

        public decimal GetTimeZoneOffset()
        {
            return GetContainersInRoom().First().TimeZoneOffset;
        }

        public bool GetTimeZoneObservesDaylightSaving()
        {
            return GetContainersInRoom().First().TimeZoneObservesDaylightSaving;
        }

        /// <summary>
        /// True only when every container has a Product whose ProductType is NorrorexGcx. The first
        /// container that has no product, or any other product type, returns false at once. A room
        /// with no containers returns true.
        /// </summary>
        public bool ContainsAllThirdPartyProducts()
        {
            var ret = true;

            foreach (var container in GetContainersInRoom())
            {
                if (container.Product != null)
                {
                    if (container.Product.ProductType == ProductType.NorrorexGcx)
                    {
                        ret = true;
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Stops at the first container with EnableInlineDosing set, so the result is true if any
        /// container enables it. With no containers it is false.
        /// </summary>
        public bool GetEnableInlineDosing()
        {
            var ret = false;

            foreach (var container in GetContainersInRoom())
            {
                ret = container.EnableInlineDosing;

                if (ret)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// All() over an empty sequence is true, so a room with no containers counts as out of
        /// service.
        /// </summary>
        public bool GetIsOutOfService()
        {
            return GetContainersInRoom().All(x => x.IsOutOfService);
        }

        public bool HasActiveContainers()
        {
            return GetContainersInRoom().Any();
        }

        /// <summary>
        /// The null-conditional makes a container with a null Product yield null, and == true turns
        /// that into false. The second test only repeats the first.
        /// </summary>
        public bool HasNorrorexController()
        {
            return GetContainersInRoom().Any(c => c.Product?.ProductType.IsNorrorexController() == true && c.Product.ProductType.IsNorrorexController());
        }

        public bool HasTrolmasterController()
        {
            return GetContainersInRoom().Any(c => c.Product?.ProductType.IsTrolmasterController() == true && c.Product.ProductType.IsTrolmasterController());
        }

        #endregion
    }
}
