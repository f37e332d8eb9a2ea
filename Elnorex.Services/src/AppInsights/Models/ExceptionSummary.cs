/*
 * Carries one summarized exception row as plain strings, including the event count and a failure
 * link.
 */
namespace Elnorex.Services.AppInsights.Models
{
    public class ExceptionSummary
    {
        public string Customer { get; set; }
        public string Controller { get; set; }
        public string DeviceId { get; set; }
        public string ModuleImage { get; set; }
        public string ExceptionMessage { get; set; }
        public string EventCount { get; set; }
        public string AppFailureUri { get; set; }
    }
}
