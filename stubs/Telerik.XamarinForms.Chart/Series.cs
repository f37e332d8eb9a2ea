// Stands in for Telerik.XamarinForms.Chart's series (ChartSeries, CategoricalSeries, LineSeries, AreaSeries) and
// ChartSeriesCombineMode: each keeps its items and how to read a category and a value from each item, and how it
// is drawn. XAML sets or binds ItemsSource, the two bindings, Stroke, StrokeThickness and Fill.
using System.Collections;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayName { get; set; }
    }

    public abstract class CategoricalSeries : ChartSeries
    {
        public static readonly BindableProperty CategoryBindingProperty = BindableProperty.Create(nameof(CategoryBinding), typeof(DataPointBinding), typeof(CategoricalSeries));

        public static readonly BindableProperty ValueBindingProperty = BindableProperty.Create(nameof(ValueBinding), typeof(DataPointBinding), typeof(CategoricalSeries));

        public DataPointBinding CategoryBinding
        {
            get => (DataPointBinding)GetValue(CategoryBindingProperty);
            set => SetValue(CategoryBindingProperty, value);
        }

        public DataPointBinding ValueBinding
        {
            get => (DataPointBinding)GetValue(ValueBindingProperty);
            set => SetValue(ValueBindingProperty, value);
        }

        public ChartSeriesCombineMode CombineMode { get; set; }
    }

    public class LineSeries : CategoricalSeries
    {
        public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(LineSeries), Color.Default);

        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(LineSeries), 1d);

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }

    public class AreaSeries : LineSeries
    {
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Color), typeof(AreaSeries), Color.Default);

        public Color Fill
        {
            get => (Color)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }
    }

    /// <summary>
    /// Only None is defined here, while Telerik's enum also has Cluster, Stack and Stack100, so
    /// XAML that sets CombineMode to one of those cannot be parsed with this stub.
    /// </summary>
    public enum ChartSeriesCombineMode
    {
        None
    }
}
