/*
 * Holds billing state for a subscription, including external ids, product name and next invoice,
 * and formats that invoice for display.
 */
using System;

namespace Elnorex.Models.Api.v2
{
    public class SubscriptionDetailsResponse
    {
        public bool FreePlan { get; set; }
        public string ExternalCustomerId { get; set; }
        public string ExternalProductId { get; set; }
        public string ExternalSubscriptionId { get; set; }

        public string SubscriptionProductName { get; set; }
        public DateTime? NextInvoiceDate { get; set; }
        public decimal? NextInvoiceTotal { get; set; }
        /// <summary>
        /// Uses current culture formats; e.g. a total of 49.5 under en-US renders as $49.50. A null
        /// total or date renders as empty text around the joiner.
        /// </summary>
        public string NextInvoiceDetailsFormatted =>
            $"{string.Format("{0:C2}", NextInvoiceTotal)} on {NextInvoiceDate?.ToString("MM/dd/yy")}";
    }
}
