/*
 * One subscription record for an organization, taking effect at EffectiveTimestamp. Billing period
 * and support level are strings. It holds a decimal unit price for each billable item, such as
 * controllers, modules, users, sites and sensors, plus a support price.
 */
using System;

namespace Elnorex.Models.Api
{
    public class OrganizationSubscription
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }
        public string BillingPeriodType { get; set; }
        public string SupportLevel { get; set; }
        public DateTime EffectiveTimestamp { get; set; }
        public decimal PricePerController { get; set; }
        public decimal PricePerModule { get; set; }
        public decimal PricePerUser { get; set; }
        public decimal PricePerSite { get; set; }
        public decimal PricePerESM { get; set; }
        public decimal PricePerIrrigationProbe { get; set; }
        public decimal PricePerBacnetSensor { get; set; }
        public decimal PricePerPoint { get; set; }
        public decimal SupportPrice { get; set; }
    }
}
