/*
 * Maps the device id reply from short JSON keys, turning the id to lower case as it is set so
 * every stored id is lower case.
 */
using System;

namespace Particle.Setup.Models
{
    public class SoftAPDeviceId
    {
        private string id;
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                // The value must not be null, because ToLower is called on it directly.
                id = value.ToLower();
            }
        }

        [Newtonsoft.Json.JsonProperty("c")]
        public string Claimed { get; set; }
    }
}
