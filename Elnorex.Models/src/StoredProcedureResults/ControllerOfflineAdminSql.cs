/*
 * Plain data row describing one controller for an offline listing: its organization, controller
 * identifiers, firmware version, IoT platform and last-seen time.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class ControllerOfflineAdminSql
    {
        public int OrganizationId { get; set; }

        public string Organization { get; set; }

        public int ContainerId { get; set; }

        public string Controller { get; set; }

        public string DeviceId { get; set; }

        public string AzureEdgeDeviceId { get; set; }

        public int? FirmwareVersion { get; set; }

        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSeenTimestamp { get; set; }

        public IotPlatform Platform { get; set; }
    }
}
