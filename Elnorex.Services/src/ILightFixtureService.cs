/*
 * Builds the schedule nodes for one device, identified by Guid, inside a controller. The Container
 * alias binds the name to the CloudApi model over any same-named imported type.
 */
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Services
{
    public interface ILightFixtureService
    {
        List<ScheduleNode> GetScheduleNodes(Container controller, Guid deviceId);
    }
}
