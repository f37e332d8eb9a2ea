/*
 * One named metric with a numeric value and an integer Summary.
 */
namespace Elnorex.Models.Api
{
    public class MetricRequest
    {
        public string Name { get; set; }
        public double Value { get; set; }
        public int Summary { get; set; }
    }
}
