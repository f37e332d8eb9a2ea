// Stands in for Telerik.XamarinForms.Chart.DataPointBinding and PropertyNameDataPointBinding: which property of
// an item gives a data point its category or value. In XAML a property name stands for one
// (CategoryBinding="XValue").
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    [TypeConverter(typeof(DataPointBindingTypeConverter))]
    public abstract class DataPointBinding
    {
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    public class DataPointBindingTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new PropertyNameDataPointBinding(value);
    }
}
