// Stands in for Telerik.XamarinForms.DataVisualization.Gauges.RadRadialGauge: a view that keeps its axis, its
// indicators and its ranges, and passes its binding context on to them (XAML binds their values).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataVisualization.Gauges
{
    public class RadRadialGauge : View
    {
        public static readonly BindableProperty AxisProperty = BindableProperty.Create(nameof(Axis), typeof(GaugeLinearAxis), typeof(RadRadialGauge),
            propertyChanged: (bindable, oldValue, newValue) => ((RadRadialGauge)bindable).adopt((BindableObject)newValue));

        public static readonly BindableProperty RangesProperty = BindableProperty.Create(nameof(Ranges), typeof(GaugeRangesDefinition), typeof(RadRadialGauge),
            propertyChanged: (bindable, oldValue, newValue) => ((RadRadialGauge)bindable).adopt((BindableObject)newValue));

        public RadRadialGauge()
        {
            Indicators.CollectionChanged += indicators_CollectionChanged;
        }

        public GaugeLinearAxis Axis
        {
            get => (GaugeLinearAxis)GetValue(AxisProperty);
            set => SetValue(AxisProperty, value);
        }

        /// <summary>
        /// The collection here takes only GaugeShapeIndicator, while Telerik's takes any
        /// GaugeIndicator, such as a needle indicator, so XAML that adds another kind of indicator
        /// fails with this stub.
        /// </summary>
        public ObservableCollection<GaugeShapeIndicator> Indicators { get; } = new ObservableCollection<GaugeShapeIndicator>();

        public GaugeRangesDefinition Ranges
        {
            get => (GaugeRangesDefinition)GetValue(RangesProperty);
            set => SetValue(RangesProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            adopt(Axis);
            adopt(Ranges);
            foreach (var indicator in Indicators)
            {
                adopt(indicator);
            }
        }

        void indicators_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (GaugeShapeIndicator indicator in e.NewItems)
            {
                adopt(indicator);
            }
        }

        void adopt(BindableObject part)
        {
            if (part != null)
            {
                SetInheritedBindingContext(part, BindingContext);
            }
        }
    }
}
