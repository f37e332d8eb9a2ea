/*
 * Holds the setup protocol version number, read from the JSON key "v".
 */
namespace Particle.Setup.Models
{
    public class SoftAPVersion
    {
        [Newtonsoft.Json.JsonProperty("v")]
        public int VersionNumber { get; set; }
    }
}
