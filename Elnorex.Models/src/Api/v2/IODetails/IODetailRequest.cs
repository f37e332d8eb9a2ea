/*
 * Lists the sensor, device, module and container ids to fetch details for. The constructor starts
 * each list empty, so callers can add ids without null checks.
 */
using System;
using System.Collections.Generic;
namespace Elnorex.Models.Api.v2.IODetails
{
    public class IODetailRequest
    {
        public IODetailRequest()
        {
            Sensors = new List<Guid>();
            Devices = new List<Guid>();
            Modules = new List<Guid>();
            Containers = new List<Guid>();
        }

        public List<Guid> Sensors { get; set; }
        public List<Guid> Devices { get; set; }
        public List<Guid> Modules { get; set; }
        public List<Guid> Containers { get; set; }
    }
}
