/*
 * Draws one chart card: a title, an area chart of data points, a spinner shown in the chart's
 * place while refreshing, and High/Low labels. The chart view model arrives as BindingContext.
 * OnBindingContextChanged moves the PropertyChanged subscription to it, adds the series once data
 * exist and fills the labels. From then on, a switch on property names keeps the labels, axis step
 * and series current. Title, particle-sensor state and refreshing state are handled by plain
 * bindings instead.
 */
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Views.Controls;
using System.ComponentModel;
using System.Linq;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    public class SensorReadingChartContentView : ContentView
    {
        /// <summary>
        /// Holds the view model this view is subscribed to, so the handler can be detached when the
        /// BindingContext changes.
        /// </summary>
        private SensorReadingChartViewModel _sensorChartsViewModel;
        private readonly Label _highLabel;
        private readonly Label _lowLabel;
        private readonly StyledDateTimeChart _sensorReadingsChart;
        
        public SensorReadingChartContentView()
        {
            var titleView = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            titleView.SetBinding(Label.TextProperty, nameof(_sensorChartsViewModel.Title));
            // These axis settings are only defaults. They are replaced by the view model's values
            // when the series is added.
            _sensorReadingsChart = new StyledDateTimeChart(false)
            {
                DateTimeLabelFormat = Styles.LongTimePattern,
                DateTimeMajorStepUnit = TimeInterval.Hour,
                DateTimeMajorStep = 30
            };
            _sensorReadingsChart.SetBinding(StyledDateTimeChart.ParticleSensorProperty, nameof(_sensorChartsViewModel.ParticleSensor));
            // The chart's IsVisible goes through BooleanNegationConverter, while the spinner binds
            // IsRefreshing directly, so the two take turns in the same spot.
            _sensorReadingsChart.SetBinding(IsVisibleProperty, nameof(_sensorChartsViewModel.IsRefreshing),
                converter: new BooleanNegationConverter());
            // IsRunning stays true; only visibility decides whether the spinner shows.
            var spinningLoadingView = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = false
            };
            spinningLoadingView.SetBinding(IsVisibleProperty, nameof(_sensorChartsViewModel.IsRefreshing));
            _highLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _lowLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var charts = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = Styles.StandardPaddingThickness,
                HeightRequest = 300,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = Styles.ThinPadding,
                Children =
                {
                    titleView,
                    _sensorReadingsChart,
                    spinningLoadingView,
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            _highLabel,
                            _lowLabel
                        }
                    }
                }
            };
            Content = charts;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The old view model is detached first. Otherwise it would keep driving this view's
            // labels and chart after a new context arrives.
            if (_sensorChartsViewModel != null)
            {
                _sensorChartsViewModel.PropertyChanged -= sensorReadingChartView_OnPropertyChanged;
            }
            _sensorChartsViewModel = BindingContext as SensorReadingChartViewModel;
            // A null context, or any other type, leaves the view unsubscribed and keeps the
            // labels' previous text.
            if (_sensorChartsViewModel == null)
            {
                return;
            }
            // The series and labels are filled from the current values before subscribing, so the
            // view starts out matching the view model.
            addChartSeries();
            refreshHighLabel();
            refreshLowLabel();
            _sensorChartsViewModel.PropertyChanged += sensorReadingChartView_OnPropertyChanged;
        }

        private void sensorReadingChartView_OnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // Only these four names are acted on. A new maximum also rescales the vertical
                // axis; a new minimum updates only its label.
                case "FormattedMax":
                    refreshHighLabel();
                    _sensorReadingsChart.UpdateVerticalAxisScale();
                    break;
                case "FormattedMin":
                    refreshLowLabel();
                    break;
                case "DateTimeMajorStep":
                    _sensorReadingsChart.DateTimeMajorStep = _sensorChartsViewModel.DateTimeMajorStep;
                    break;
                // addChartSeries does nothing if a series already exists. So this case matters
                // only when DataPoints first becomes non-null, and later changes flow through the
                // ItemsSource binding.
                case "DataPoints":
                    addChartSeries();
                    break;
            }
        }

        private void addChartSeries()
        {
            // This guard keeps the chart to at most one series and waits until there is data to
            // plot.
            if (_sensorReadingsChart.Series.Any() || _sensorChartsViewModel.DataPoints == null)
            {
                return;
            }

            var cartesianSeries = new AreaSeries
            {
                Stroke = Styles.ChartStrokeColor,
                Fill = Styles.ChartFillColor,
                ValueBinding = new PropertyNameDataPointBinding("YValue"),
                CategoryBinding = new PropertyNameDataPointBinding("XValue")
            };
            // ItemsSource is bound, not assigned, so a replaced DataPoints collection reaches the
            // existing series without rebuilding it.
            cartesianSeries.SetBinding(ChartSeries.ItemsSourceProperty, nameof(_sensorChartsViewModel.DataPoints));
            // The label format and step unit are copied only here. Only DateTimeMajorStep is
            // updated later through the property-change switch.
            _sensorReadingsChart.DateTimeLabelFormat = _sensorChartsViewModel.DateTimeLabelFormat;
            _sensorReadingsChart.DateTimeMajorStepUnit = _sensorChartsViewModel.DateTimeMajorStepUnit;
            _sensorReadingsChart.DateTimeMajorStep = _sensorChartsViewModel.DateTimeMajorStep;
            _sensorReadingsChart.Series.Add(cartesianSeries);
        }

        private void refreshHighLabel()
        {
            // The value is read before queuing the update to the main thread, so the label shows
            // the value current when the change was raised. A null value becomes "High: N/A".
            var formattedHigh = _sensorChartsViewModel.FormattedMax ?? "N/A";
            Device.BeginInvokeOnMainThread(() =>
            {
                _highLabel.Text = $"High: {formattedHigh}";
            });
        }
        
        private void refreshLowLabel()
        {
            // Same pattern as refreshHighLabel: a null minimum shows as "Low: N/A".
            var formattedLow = _sensorChartsViewModel.FormattedMin ?? "N/A";
            Device.BeginInvokeOnMainThread(() =>
            {
                _lowLabel.Text = $"Low: {formattedLow}";
            });
        }
    }
}
