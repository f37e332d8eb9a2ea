/*
 * Describes a product by its ProductType and display name, links it to the inventory units made
 * from it, and derives a connection timeout period from the type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class Product : Entity
    {
        public ProductType ProductType { get; set; }

        [Display(Name = "Product Name")]
        public string Name { get; set; }

        public virtual ICollection<ProductInventory> Inventories { get; set; }

        /// <summary>
        /// Has no setter or backing field, so it is recomputed from ProductType on every read; any
        /// type not listed, including new ones, gets the default.
        /// </summary>
        public TimeSpan TimeoutPeriod
        {
            get
            {
                switch (this.ProductType)
                {
                    case ProductType.WeatherStationModule:
                        return TimeSpan.FromMinutes(15);
                    case ProductType.CanopyModule:
                        return TimeSpan.FromMinutes(10);
                    default:
                        return TimeSpan.FromMinutes(6); // 6 minute default window
                }
            }
        }
    }
}
