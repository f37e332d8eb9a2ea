/*
 * Shapes two setup messages with short JSON names: one carries a network's SSID, password,
 * security type and channel for a slot index, and the other carries only an index.
 */
using System;

namespace Particle.Setup.Models
{
    public class SoftAPConfigureAP
    {
        [Newtonsoft.Json.JsonProperty("idx")]
        public int Index { get; set; }
        [Newtonsoft.Json.JsonProperty("ssid")]
        public string SSID { get; set; }
        [Newtonsoft.Json.JsonProperty("pwd")]
        public string Password { get; set; }
        [Newtonsoft.Json.JsonProperty("sec")]
        public SecurityType Security { get; set; }
        [Newtonsoft.Json.JsonProperty("ch")]
        public int Channel { get; set; }
    }

    public class SoftAPConnectAP
    {
        [Newtonsoft.Json.JsonProperty("idx")]
        public int Index { get; set; }
    }
}
