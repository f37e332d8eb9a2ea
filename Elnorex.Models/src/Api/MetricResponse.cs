/*
 * Identifies a metric by name along with module, action, tenant and instance strings.
 */
namespace Elnorex.Models.Api
{
    public class MetricResponse
    {
        public string MetricName { get; set; }
        public string Module { get; set; }
        public string Action { get; set; }
        public string Tenant { get; set; }
        public string Instance { get; set; }
    }
}
