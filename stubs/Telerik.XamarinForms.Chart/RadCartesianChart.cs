// Stands in for Telerik.XamarinForms.Chart.RadCartesianChart: a view that keeps its series (which take its
// binding context, as XAML binds their items to it), its two axes, its behaviours and its zoom.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    public class RadCartesianChart : View
    {
        public RadCartesianChart()
        {
            Series.CollectionChanged += series_CollectionChanged;
        }

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();

        public Size Zoom { get; set; } = new Size(1, 1);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
            {
                SetInheritedBindingContext(series, BindingContext);
            }
        }

        void series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
            {
                return;
            }
            foreach (ChartSeries series in e.NewItems)
            {
                SetInheritedBindingContext(series, BindingContext);
            }
        }
    }
}
