// Stands in for Telerik.XamarinForms.DataVisualization.Gauges' GaugeLinearAxis, GaugeShapeIndicator,
// GaugeRangesDefinition and GaugeRange: the scale of a gauge and its labels' font, the value it points at, and
// the coloured bands between values. Every property here is set or bound in XAML.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataVisualization.Gauges
{
    public class GaugeLinearAxis : BindableObject
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(GaugeLinearAxis), 0d);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(GaugeLinearAxis), 100d);
        public static readonly BindableProperty StepProperty = BindableProperty.Create(nameof(Step), typeof(double), typeof(GaugeLinearAxis), 10d);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(GaugeLinearAxis));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(GaugeLinearAxis), 10d);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(GaugeLinearAxis), Color.Default);
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(GaugeLinearAxis), FontAttributes.None);

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }
    }

    public class GaugeShapeIndicator : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(GaugeShapeIndicator), 0d);
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Color), typeof(GaugeShapeIndicator), Color.Default);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Color Fill
        {
            get => (Color)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }
    }

    [ContentProperty(nameof(Ranges))]
    public class GaugeRangesDefinition : BindableObject
    {
        public GaugeRangesDefinition()
        {
            Ranges.CollectionChanged += ranges_CollectionChanged;
        }

        public ObservableCollection<GaugeRange> Ranges { get; } = new ObservableCollection<GaugeRange>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var range in Ranges)
            {
                SetInheritedBindingContext(range, BindingContext);
            }
        }

        void ranges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (GaugeRange range in e.NewItems)
            {
                SetInheritedBindingContext(range, BindingContext);
            }
        }
    }

    public class GaugeRange : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(GaugeRange), Color.Default);
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(double), typeof(GaugeRange), 0d);
        public static readonly BindableProperty ToProperty = BindableProperty.Create(nameof(To), typeof(double), typeof(GaugeRange), 0d);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double From
        {
            get => (double)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public double To
        {
            get => (double)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }
    }
}
