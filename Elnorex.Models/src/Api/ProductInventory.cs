/*
 * Describes one product for inventory: its type and subtype, an optional network SSID, host,
 * password, MAC and Azure device fields, plus tags. DefaultValue(false) on the three switches only
 * documents their default, because a bool starts false anyway.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ProductInventory
    {
        /// <summary>
        /// StringLength bounds are inclusive: 8 or 24 characters pass, while 7 or 25 fail.
        /// </summary>
        [Required]
        [StringLength(24, MinimumLength = 8)]
        public String SerialNumber { get; set; }

        [Required]
        public ProductType ProductType { get; set; }

        public ProductSubtype ProductSubtype { get; set; }

        public String Ssid { get; set; }

        public String AzureEdgeDeviceId { get; set; }

        public String Hostname { get; set; }

        public String Password { get; set; }

        public String MacAddress { get; set; }

        [DefaultValue(false)]
        public Boolean IsQuest { get; set; }

        [DefaultValue(false)]
        public Boolean RegisterAzureDevice { get; set; } 

        [DefaultValue(false)]
        public Boolean GenerateSerialNumber { get; set; }

        public String Tags { get; set; }

        public String AzureEdgeDeviceIdPrefix { get; set; }
    }
}
