/*
 * Carries one crop steering notification: its controller, program and rule group, when it expires,
 * its suggestions grouped by type, and notes. ControllerId is the only nullable id, so a
 * notification may name no controller.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public class CSPNotificationData
    {
        public Guid? ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid CropSteeringProgramId { get; set; }
        public string CropSteeringProgramName { get; set; }
        public Guid RuleGroupId { get; set; }
        public string RuleGroupName { get; set; }
        public DateTime ExpirationTimestamp { get; set; }
        public List<CSPSuggestionData> CSPSuggestions { get; set; }
        public string Notes { get; set; }
    }
}
