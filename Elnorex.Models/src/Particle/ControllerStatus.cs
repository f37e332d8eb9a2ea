/*
 * A flat property bag for one controller: connection and online flags, network details, firmware
 * and build versions, exposed functions and variables, and registration hints. Property names are
 * lowercase with underscores, so a serializer that maps names as they stand binds them to keys
 * with the same spelling. Nullable integers such as product_id and the firmware versions stay null
 * when absent. Non-nullable fields default to zero or false instead.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Particle
{
    public class ControllerStatus
    {
        public string id { get; set; }
        public string name { get; set; }
        public string last_app { get; set; }
        public string last_ip_address { get; set; }
        public DateTime last_heard { get; set; }
        public int? product_id { get; set; }
        public bool connected { get; set; }
        public int platform_id { get; set;}
        public bool cellular { get; set; }
        public bool online { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// Neither this array nor the variables dictionary is created here, so both stay null until
        /// a value is assigned.
        /// </summary>
        public string[] functions { get; set; }
        public Dictionary<string, string> variables { get; set; }

        public string status { get; set; }

        public string current_build_target { get; set; }
        public string system_firmware_version { get; set; }
        public string default_build_target { get; set; }
        public int? firmware_version { get; set; }
        public int? desired_firmware_version { get; set; }
        public int? targeted_firmware_release_version { get; set; }
        public bool development { get; set; }
        public string mac_wifi { get; set; }
        public ProductType? desired_product_type { get; set; }
        public bool? requires_room_to_register { get; set; }
        public string default_controller_name { get; set; }
    }
}
