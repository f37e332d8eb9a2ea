/*
 * Carries a value reading with its range and type codes.
 */
namespace Elnorex.Models.Api.v2
{
    public class ValueResponse
    {
        public ValueResponse()
        {
            // Both codes start at 255, so fields the caller never sets keep that value rather than
            // zero.
            SensorType = 255;
            UOM = 255;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public int SensorType { get; set; }

        public int UOM { get; set; }

        public decimal Value { get; set; }

        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }
    }
}
