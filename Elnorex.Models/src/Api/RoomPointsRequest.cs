/*
 * Names a room and holds Guid lists of sensors, devices, modules and containers. The constructor
 * starts every list empty, so a body that omits a list leaves it empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class RoomPointsRequest
    {
        public RoomPointsRequest()
        {
            Sensors = new List<Guid>();
            Devices = new List<Guid>();
            Modules = new List<Guid>();
            Containers = new List<Guid>();
        }

        [Required]
        public Guid RoomId { get; set; }
        public List<Guid> Sensors { get; set; }
        public List<Guid> Devices { get; set; }
        public List<Guid> Modules { get; set; }
        public List<Guid> Containers { get; set; }
    }
}
