/*
 * Flat record that carries container, module and device fields side by side, each level with its
 * own Guid, Id and Name, plus product, offline-notification window, last-seen times and
 * organization. It holds data only, so nothing checks that the three levels belong together.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class ControllerModuleDevice_View
    {
        public Guid ContainerGuid { get; set; }
        public int ContainerId { get; set; }
        public string ContainerName { get; set; }
        public bool IsSharedController { get; set; }
        public TimeSpan? NotificationOfflineDuration { get; set; }
        public Guid ModuleGuid { get; set; }
        public int ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int ProductInventoryId { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// LastSeenTimestamp and LastTimestamp are separate nullable values, and neither is derived
        /// from the other here.
        /// </summary>
        public DateTime? LastSeenTimestamp { get; set; }
        public Guid DeviceGuid { get; set; }
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public ParticleDevice ParticleDevice { get; set; }
        public DeviceType DeviceType { get; set; }
        public bool IsShared { get; set; }
        public DateTime? LastTimestamp { get; set; }
        public int OrganizationId { get; set; }
    }
}
