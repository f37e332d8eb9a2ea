// Stands in for Telerik.XamarinForms.Chart's axes (CartesianAxis, DateTimeContinuousAxis, NumericalAxis) and
// TimeInterval: what a date-time chart's axes hold, its label format, major step and value range.
namespace Telerik.XamarinForms.Chart
{
    public abstract class CartesianAxis
    {
    }

    public class DateTimeContinuousAxis : CartesianAxis
    {
        public string LabelFormat { get; set; }

        public TimeInterval MajorStepUnit { get; set; }

        public double MajorStep { get; set; }
    }

    // Minimum and Maximum left null take the range of the values shown.
    public class NumericalAxis : CartesianAxis
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }
    }

    public enum TimeInterval
    {
        Second,
        Minute,
        Hour,
        Day
    }
}
