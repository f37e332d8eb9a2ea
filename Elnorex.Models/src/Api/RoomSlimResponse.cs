/*
 * Compact room view: id, name, parent, owning container and usage, plus child rooms, sensors and
 * devices in slim form. No constructor sets the collections, so they stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class RoomSlimResponse
    {
        [Required]
        public Guid Id { get; set; }

        [Required]
        [StringLength(100)]
        public String Name { get; set; }
        
        public Guid? ParentRoomId { get; set; }

        public Guid ContainerId { get; set; }
        public String ContainerName { get; set; }
        
        public RoomUsage UsageType { get; set; }
        
        public IEnumerable<RoomSlimResponse> ChildRooms { get; set; }
        public List<SensorSlimResponse> Sensors { get; set; }
        public List<DeviceSlimResponse> Devices { get; set; }
    }
}
