/*
 * Holds an organization's subscription pricing terms: per-item prices, a support price and level,
 * and included counts for each priced kind, most of them carrying DataAnnotations ranges that
 * reject negative values when the model is validated. Two read-only properties derive display text
 * from these fields on every read: the support level's description and a single pipe-separated
 * pricing summary that lists only positive prices.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text;

namespace Elnorex.Models.Operational
{
    public class OrganizationSubscriptionTerms : ApiEntity
    {
        public int OrganizationId { get; set; }

        [Display(Name = "Billing Interval")]
        public string BillingPeriodType { get; set; }
                
        public DateTime EffectiveTimestamp { get; set; }

        /// <summary>
        /// Range(0, Double.MaxValue) works as a non-negative check: a negative price fails
        /// validation and any positive one passes.
        /// </summary>
        [Display(Name = "Price per Controller")]
        [Range(0, Double.MaxValue)]
        public decimal PricePerController { get; set; }
        [Display(Name = "Price per Module")]
        [Range(0, Double.MaxValue)]
        public decimal PricePerModule { get; set; }
        [Display(Name = "Price per User")]
        [Range(0, Double.MaxValue)]
        public decimal PricePerUser { get; set; }
        [Display(Name = "Site Price")]
        [Range(0, Double.MaxValue)]
        public decimal PricePerSite { get; set; }

        [Range(0, Double.MaxValue)]
        [Display(Name = "Price per ESM")]
        public decimal PricePerESM { get; set; }
        [Range(0, Double.MaxValue)]
        [Display(Name = "Price per SS-1/PIC Probe")]
        public decimal PricePerIrrigationProbe { get; set; }
        [Range(0, Double.MaxValue)]
        [Display(Name = "Price per BACnet Sensor")]
        public decimal PricePerBacnetSensor { get; set; }
        [Range(0, Double.MaxValue)]
        [Display(Name = "Price per Point")]
        public decimal PricePerPoint { get; set; }

        [Display(Name = "Support Price")]
        public decimal SupportPrice { get; set; }
        
        [Display(Name = "Support Level")]
        public SupportLevel SupportLevel { get; set; }
        /// <summary>
        /// Computed on every read from SupportLevel through its ToDescription extension; it has no
        /// setter, so it cannot be assigned directly.
        /// </summary>
        public string SupportLevelDescription
        {
            get { return SupportLevel.ToDescription(); }
        }

        /// <summary>
        /// Included quantities are whole-number counts bounded below by zero through the same kind
        /// of Range check as the prices.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public int IncludedQtyController { get; set; }
        [Range(0, Int32.MaxValue)]
        public int IncludedQtyModule { get; set; }
        [Range(0, Int32.MaxValue)]
        public int IncludedQtyUser { get; set; }
        [Range(0, Int32.MaxValue)]
        public int IncludedQtySite { get; set; }

        [Range(0, Int32.MaxValue)]
        public int IncludedQtyESM { get; set; }
        [Range(0, Int32.MaxValue)]
        public int IncludedQtyIrrigationProbe { get; set; }
        [Range(0, Int32.MaxValue)]
        public int IncludedQtyBacnetSensor { get; set; }
        public int IncludedQtyPricingPoints { get; set; }

        public int? CustomerId { get; set; }
        public string IpAddress { get; set; }
        
        public virtual Organization Organization { get; set; }
        public virtual Customer Customer { get; set; }
        
        [Display(Name = "Pricing Details")]
        public string ConsolidatedPricePerInfo
        {
            get
            {
                // Entries are appended in a fixed order (support, site, user, controller, module,
                // ESM, probe, BACnet, point), each followed by a " | " separator that the final
                // trim removes from the last one.
                var infoBuilder = new StringBuilder();
                // A price of zero or less leaves its entry out entirely; with no positive price at
                // all the summary is an empty string.
                if (SupportPrice > 0)
                {
                    // Values use decimal's ToString, which follows the current culture and keeps
                    // the stored scale, so 10.50m prints as 10.50.
                    infoBuilder.Append("Support Price: " + SupportPrice.ToString() + " | ");
                }
                if (PricePerSite > 0)
                {
                    infoBuilder.Append("Site Price: " + PricePerSite.ToString() + " | ");
                }
                if (PricePerUser > 0)
                {
                    // The included count shows in parentheses only when above zero, with no space
                    // before it: PricePerUser 5 with IncludedQtyUser 3 yields "5 per User(3
                    // included) | ", while IncludedQtyUser 0 yields "5 per User | ".
                    infoBuilder.Append(PricePerUser.ToString() + " per User" + (IncludedQtyUser > 0 ? "(" + IncludedQtyUser.ToString() + " included)" : "") + " | ");
                }
                if (PricePerController > 0)
                {
                    infoBuilder.Append(PricePerController.ToString() + " per Controller" + (IncludedQtyController > 0 ? "(" + IncludedQtyController.ToString() + " included)" : "") + " | ");
                }
                if (PricePerModule > 0)
                {
                    infoBuilder.Append(PricePerModule.ToString() + " per Module" + (IncludedQtyModule > 0 ? "(" + IncludedQtyModule.ToString() + " included)" : "") + " | ");
                }
                if (PricePerESM > 0)
                {
                    infoBuilder.Append(PricePerESM.ToString() + " per ESM" + (IncludedQtyESM > 0 ? "(" + IncludedQtyESM.ToString() + " included)" : "") + " | ");
                }
                if (PricePerIrrigationProbe > 0)
                {
                    // This entry is labelled PIC Probe and the next one BACnet, shorter text than
                    // their Display names.
                    infoBuilder.Append(PricePerIrrigationProbe.ToString() + " per PIC Probe" + (IncludedQtyIrrigationProbe > 0 ? "(" + IncludedQtyIrrigationProbe.ToString() + " included)" : "") + " | ");
                }
                if (PricePerBacnetSensor > 0)
                {
                    infoBuilder.Append(PricePerBacnetSensor.ToString() + " per BACnet" + (IncludedQtyBacnetSensor > 0 ? "(" + IncludedQtyBacnetSensor.ToString() + " included)" : "") + " | ");
                }
                if (PricePerPoint > 0)
                {
                    infoBuilder.Append(PricePerPoint.ToString() + " per Point" + (IncludedQtyPricingPoints > 0 ? "(" + IncludedQtyPricingPoints.ToString() + " included)" : "") + " | ");
                }
                // TrimEnd strips any trailing run of pipes and spaces, which here is only the last
                // separator because every entry ends in a digit, letter or closing parenthesis.
                // SupportPrice 10 and PricePerUser 5 with 3 included give "Support Price: 10 | 5
                // per User(3 included) | ", trimmed to "Support Price: 10 | 5 per User(3
                // included)".
                var info = infoBuilder.ToString().TrimEnd(new char[] { '|', ' ' });

                return info;
            }
        }
    }
}
