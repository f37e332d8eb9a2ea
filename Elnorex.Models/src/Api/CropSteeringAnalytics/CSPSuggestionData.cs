/*
 * Groups the suggestions that share one type, as notifications and responses list them.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public class CSPSuggestionData
    {
        public CSPSuggestionType SuggestionType { get; set; }

        public List<CSPSuggestion> Suggestions { get; set; }
    }
}
