/*
 * Holds a deserialized device twin: its tags, desired and reported properties, connection state
 * and last activity time. IotHubService reads properties.desired.firmware.version and
 * properties.reported.firmware.version to compare target and running firmware.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Services.IotHubApi.Models
{
    public class DeviceTwin
    {
        public Tags tags { get; set; }
        public Properties properties { get; set; }
        public string connectionState { get; set; }
        public DateTime? lastActivityTime { get; set; }

        public class Tags
        {
            public string CustomerSite { get; set; }
            public string DeploymentRing { get; set; }
            /// <summary>
            /// Declared beside DeploymentRing with only the casing changed, so the two casings are
            /// kept as separate properties.
            /// </summary>
            public string deploymentRing { get; set; }
            public string MstpDeploymentRing { get; set; }
            public string RevPiDeploymentRing { get; set; }
            public string RoomDeploymentRing { get; set; }
            public string TimeZone { get; set; }
            public string Version { get; set; }
        }

        public class Properties
        {
            public Desired desired { get; set; }
            public Reported reported { get; set; }
        }

        public class Desired
        {
            public Firmware firmware { get; set; }
            public Api api { get; set; }
            public ProductType productType { get; set; }
            /// <summary>
            /// A plain bool, so a twin without this field reads as false.
            /// </summary>
            public bool rfRepeater { get; set; }
        }

        public class Reported
        {
            public Firmware firmware { get; set; }
            public string[] functions { get; set; }
            public string[] variables { get; set; }
        }

        public class Firmware
        {
            /// <summary>
            /// A plain int, so a missing version reads as 0 rather than null.
            /// </summary>
            public int version { get; set; }
            public string baseUrl { get; set; }
        }

        public class Api
        {
            public string configApiHostname { get; set; }
        }
    }
}
