/*
 * Flat record that carries container, module and sensor fields side by side, each with Guid, Id
 * and Name, plus the module's product, offline-notification window, last-seen times and
 * organization. It has no behavior and validates nothing across the three levels.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class ControllerModuleSensor_View
    {
        public Guid ContainerGuid { get; set; }
        public int ContainerId { get; set; }
        public string ContainerName { get; set; }
        public bool IsSharedController { get; set; }
        /// <summary>
        /// Nullable, so a container may carry no offline notification window at all.
        /// </summary>
        public TimeSpan? NotificationOfflineDuration { get; set; }
        public Guid ModuleGuid { get; set; }
        public int ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int ProductInventoryId { get; set; }
        public string ProductName { get; set; }
        public DateTime? LastSeenTimestamp { get; set; }
        public Guid SensorGuid { get; set; }
        public int SensorId { get; set; }
        public string SensorName { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public int OrganizationId { get; set; }
        public DateTime? LastTimestamp { get; set; }
    }
}
