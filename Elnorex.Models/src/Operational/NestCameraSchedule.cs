using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The time of day at which a controller's Nest camera takes its daily snapshot.
    /// </summary>
    public class NestCameraSchedule : ApiEntity
    {
        public string NestDeviceId { get; set; }

        public TimeSpan SnapshotTime { get; set; }
    }
}
