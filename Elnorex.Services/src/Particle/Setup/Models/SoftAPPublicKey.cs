/*
 * Maps the device's public key reply, with key data under "b" and a response code under "r", plus
 * a generic pair with short keys "k" and "v".
 */
namespace Particle.Setup.Models
{
    public class SoftAPPublicKey
    {
        [Newtonsoft.Json.JsonProperty("b")]
        public string Data { get; set; }
        [Newtonsoft.Json.JsonProperty("r")]
        public int ResponseCode { get; set; }
    }

    public class SoftAPKeyValue
    {
        [Newtonsoft.Json.JsonProperty("k")]
        public string Key { get; set; }
        [Newtonsoft.Json.JsonProperty("v")]
        public string Value { get; set; }
    }
}
