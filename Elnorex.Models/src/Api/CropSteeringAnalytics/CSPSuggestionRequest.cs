/*
 * Carries a batch of suggestion status changes with shared notes. Each change names its
 * notification, suggestion type and suggestion by id, plus the status to set.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public class CSPSuggestionsRequest
    {
        public string Notes { get; set; }

        public List<CSPChangeSuggestionStatus> Suggestions { get; set; }
    }

    public class CSPChangeSuggestionStatus
    {
        public Guid NotificationGuid { get; set; }

        public CSPSuggestionType CSPSuggestionType { get; set; }

        public Guid SuggestionGuid { get; set; }

        public CSPSuggestionStatus Status { get; set; }
    }
}
