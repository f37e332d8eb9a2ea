/*
 * Maps one entry of a network scan reply from its short JSON keys, and gives a whole scan reply a
 * list type to deserialize into.
 */
using System.Collections.Generic;

namespace Particle.Setup.Models
{
    public class SoftAPScanAP
    {
        [Newtonsoft.Json.JsonProperty("ssid")]
        public string SSID { get; set; }
        [Newtonsoft.Json.JsonProperty("rssi")]
        public int RSSI { get; set; }
        [Newtonsoft.Json.JsonProperty("sec")]
        public SecurityType Security { get; set; }
        [Newtonsoft.Json.JsonProperty("ch")]
        public int Channel { get; set; }
        [Newtonsoft.Json.JsonProperty("mdr")]
        public int MaximumDataRate { get; set; }
    }

    /// <summary>
    /// Adds nothing to List; it only gives the scan array a named type.
    /// </summary>
    public class SoftAPScanAPCollection : List<SoftAPScanAP>
    {
    }
}
