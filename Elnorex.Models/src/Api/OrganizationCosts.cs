/*
 * Organization cost settings. The request form holds nullable electricity and water prices and a
 * currency code of at most three characters. The response form adds the organization's required Id
 * and Name.
 */
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class OrganizationCosts
    {
        public decimal? CostPerKiloWattHour { get; set; }
        public decimal? WaterCostPerThousandGallons { get; set; }
        [StringLength(3)]
        public string CurrencyCode { get; set; }
    }

    public class OrganizationCostsResponse
    {
        [Required]
        public System.Guid Id { get; set; }
        [Required]
        public string Name { get; set; }
        public decimal? CostPerKiloWattHour { get; set; }
        public decimal? WaterCostPerThousandGallons { get; set; }
        [StringLength(3)]
        public string CurrencyCode { get; set; }
    }
}
