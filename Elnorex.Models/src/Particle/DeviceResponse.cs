/*
 * A property bag for one device record: identity, owner, last network contact, firmware state,
 * quarantine and denial flags, and group membership. Unlike the controller status model, online is
 * held as a string here, and product_id and firmware_version are non-nullable integers.
 */
using System;

namespace Elnorex.Models.Particle
{
    public class DeviceResponse
    {
        public string id { get; set; }
        public string name { get; set; }
        public int product_id { get; set; }
        public string last_ip_address { get; set; }
        public DateTime last_handshake_at { get; set; }
        public string user_id { get; set; }
        public string customer_id { get; set; }
        public string online { get; set; }
        public int firmware_product_id { get; set; }
        public bool development { get; set; }
        public int firmware_version { get; set; }
        public int? desired_firmware_version { get; set; }
        public bool quarantined { get; set; }
        public bool denied { get; set; }
        public string[] groups { get; set; }
    }
}
