/*
 * Returns one notification's suggestions grouped by type; its creation time and notification id
 * may be null.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public class CSPSuggestionsResponse
    {
        public DateTime? CreateTimestamp { get; set; }

        public Guid? NotificationGuid { get; set; }

        public List<CSPSuggestionData> CSPSuggestions { get; set; }
    }
}
