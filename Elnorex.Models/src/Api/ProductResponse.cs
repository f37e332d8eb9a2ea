/*
 * Describes a product by its type, subtype, name and description for responses.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ProductResponse
    {
        public ProductType ProductType { get; set; }

        public ProductSubtype ProductSubtype { get; set; }
        public String Name { get; set; }

        public String Description { get; set; }
    }
}
