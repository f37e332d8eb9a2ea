/*
 * Holds one suggestion with its description, patch text, group and status, plus its expiry and the
 * customer and time of the last change. Those last fields are nullable and may stay unset.
 */
using System;

namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public class CSPSuggestion
    {
        public Guid Id { get; set; }

        public string Description { get; set; }

        public string Patch { get; set; }

        public CSPSuggestionGroup Group { get; set; }

        public CSPSuggestionStatus Status { get; set; }

        public DateTime? ExpirationTimestamp { get; set; }

        public Guid? CustomerId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerIPAddress { get; set; }

        public DateTime? LastModifiedTimestamp { get; set; }
    }
}
