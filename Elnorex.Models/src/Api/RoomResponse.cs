/*
 * Full room view extending RoomSlimResponse with description, status, notice, sort order, area and
 * manual tasks. The constructor starts the child-room, sensor, device and task lists empty.
 * ChildRooms, Sensors and Devices hide the base members with richer types, so code holding a
 * RoomSlimResponse reference sees the base properties, which this constructor leaves null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class RoomResponse : RoomSlimResponse
    {
        public RoomResponse()
        {
            ChildRooms = new List<RoomResponse>();
            Sensors = new List<SensorResponse>();
            Devices = new List<DeviceResponse>();
            ManualTasks = new List<ManualTaskResponse>();
        }

        public String Description { get; set; }

        public RoomStatus Status { get; set; }

        public String NoticeMessage { get; set; }

        public RoomGroupType GroupType { get; set; }
        
        public new IEnumerable<RoomResponse> ChildRooms { get; set; }

        [Required]
        public Int32 SortId { get; set; }

        public Decimal AreaSqrft { get; set; }
        
        public List<SensorResponse> Sensors { get; set; }

        public List<DeviceResponse> Devices { get; set; }

        public List<ManualTaskResponse> ManualTasks { get; set; }
    }
}
