/*
 * Shows one sensor statistic as three area series (max, average, min) and fits the date axis, tick
 * spacing and zoom to the time span of the data. The constructor creates the view model and the
 * chart, picks a starting axis depending on whether a statistics dictionary was passed in, and
 * hides the chart while loading. On every appearance the page awaits the view model's Init and
 * rebuilds the series from its data point lists. It then takes the earliest and latest average
 * points to set horizontal zoom and, for time-of-day axes, the tick spacing. The axis chosen in
 * the constructor is replaced after the first load by one based on IsDayView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;
using AreaSeries = Telerik.XamarinForms.Chart.AreaSeries;
using ChartDataPoint = Elnorex.Mobile.Models.ChartDataPoint;

namespace Elnorex.Mobile.Areas.Journal.Views
{
    public partial class SensorStatisticChartPage : ContentPage
    {
        private readonly SensorStatisticsChartViewModel _viewModel;
        private readonly StyledDateTimeChart _sensorReadingsChart;

        private readonly IDictionary<DateTime, SensorStatistics> sensorStatisticses;

        public SensorStatisticChartPage(
            SensorStatisticViewModel sensorStatisticViewModel, 
            DateTime chartDate, 
            DayNightOption dayNightOption,
            IDictionary<DateTime, SensorStatistics> sensorStatisticses,
            IAlertHandler alertHandler
            )
        {
            this.sensorStatisticses = sensorStatisticses;

            _viewModel = new SensorStatisticsChartViewModel(
                sensorStatisticViewModel,
                chartDate,
                dayNightOption,
                sensorStatisticses,
                App.CloudApiClient,
                App.SensorReadingConverter,
                alertHandler
            );

            Title = "Sensor Details";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;

            InitializeComponent();

            // With no statistics dictionary, the axis shows times every 2 hours; with one, it
            // shows month/day every 2 days.
            _sensorReadingsChart = new StyledDateTimeChart
            {
                DateTimeLabelFormat = sensorStatisticses == null ? Styles.ShortTimePattern : "MM/dd",
                DateTimeMajorStepUnit = sensorStatisticses == null ? TimeInterval.Hour : TimeInterval.Day,
                DateTimeMajorStep = 2
            };

            _sensorReadingsChart.SetBinding(StyledDateTimeChart.ParticleSensorProperty, nameof(SensorStatisticsChartViewModel.ParticleSensor));
            // The negating converter shows the chart only while IsLoading is false.
            _sensorReadingsChart.SetBinding(IsVisibleProperty, nameof(SensorStatisticsChartViewModel.IsLoading), converter: new BooleanNegationConverter());

            // Added in code to the StackLayout from the XAML, which exists only after
            // InitializeComponent has run.
            StackLayout.Children.Add(_sensorReadingsChart);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Data must be loaded before IsDayView and the data point lists are read below.
            await _viewModel.Init();

            _sensorReadingsChart.DateTimeMajorStepUnit = _viewModel.IsDayView ? TimeInterval.Hour : TimeInterval.Day;
            _sensorReadingsChart.DateTimeLabelFormat = _viewModel.IsDayView ? Styles.ShortTimePattern : "MM/dd";

            // The page can appear many times, so series are cleared and added again rather than
            // appended.
            _sensorReadingsChart.Series.Clear();
            _sensorReadingsChart.Series.Add(getNewAreaSeries("Max", Styles.ChartLightGrayStrokeColor, Styles.ChartRangeFillColor, _viewModel.MaxDataPoints));
            _sensorReadingsChart.Series.Add(getNewAreaSeries("Avg", Styles.ChartBlackStrokeColor, Styles.ChartRangeFillColor, _viewModel.AvgDataPoints));
            _sensorReadingsChart.Series.Add(getNewAreaSeries("Min", Styles.ChartLightGrayStrokeColor, Styles.GrowLinkWhite, _viewModel.MinDataPoints));
            
            // Distinct non-null timestamps of the average series. Their span, in days, decides
            // whether pan and zoom are enabled.
            IEnumerable<DateTime> xValues = _viewModel.AvgDataPoints.Select(s => s.XValue).Distinct().Where(s => s.HasValue).Select(s => s.Value);

            double chartDays = 0;
            if (xValues.Any())
            {
                TimeSpan chartDuration = xValues.Max() - xValues.Min();
                chartDays = chartDuration.TotalDays;
            }

            // Spans over two days get horizontal pan and zoom, with a factor of days/2.5 so that
            // about 2.5 days fill the view. For example, 10 days gives a zoom of 4.
            if (chartDays > 2)
            {
                _sensorReadingsChart.ChartBehaviors.Clear();
                _sensorReadingsChart.ChartBehaviors.Add(new ChartPanAndZoomBehavior
                {
                    HandleDoubleTap = false,
                    ZoomMode = ChartPanZoomMode.Horizontal,
                    PanMode = ChartPanZoomMode.Horizontal
                });

                double zoom = chartDays / 2.5;
                // Between 2 and 2.5 days the factor would fall below 1 (2.2/2.5 = 0.88), so it is
                // clamped to no zoom.
                if (zoom < 1)
                {
                    zoom = 1;
                }

                _sensorReadingsChart.Zoom = new Size(zoom, 1);
            }
            else
            {
                // Shorter spans reset behaviors and zoom so that the zoom from a previous
                // appearance does not carry over.
                _sensorReadingsChart.ChartBehaviors.Clear();
                _sensorReadingsChart.Zoom = new Size(1, 1);
            }

            // Only time-of-day axes are refined here; day-step axes keep their current step.
            if (_sensorReadingsChart.DateTimeMajorStepUnit == TimeInterval.Hour || _sensorReadingsChart.DateTimeMajorStepUnit == TimeInterval.Minute)
            {
                IEnumerable<ChartDataPoint> dataPoints = _viewModel.AvgDataPoints.Where(p => p.XValue != null);
                if (dataPoints.Any())
                {
                    DateTime min = dataPoints.Min(p => (DateTime)p.XValue);
                    TimeSpan duration = dataPoints.Max(p => (DateTime)p.XValue) - min;

                    // Aims at about six labels: the hours divided by 6 and rounded up. An 18-hour
                    // span gives 3, a tick every 3 hours. A 5-hour span gives 1, which switches to
                    // 10-minute ticks.
                    double inc = (int)Math.Ceiling(duration.TotalHours / 6);
                    // A zero span, such as a single timestamp, rounds to 0 and is raised to 1,
                    // giving minute ticks.
                    if (inc < 1)
                    {
                        inc = 1;
                    }
                    
                    if (inc <= 1)
                    {
                        _sensorReadingsChart.DateTimeMajorStepUnit = TimeInterval.Minute;
                        _sensorReadingsChart.DateTimeMajorStep = 10;
                    }
                    else
                    {
                        _sensorReadingsChart.DateTimeMajorStepUnit = TimeInterval.Hour;
                        _sensorReadingsChart.DateTimeMajorStep = inc;
                    }
                }
            }
        }

        /// <summary>
        /// Plots YValue against XValue from each ChartDataPoint in the list. CombineMode None draws
        /// each area from its own values, not stacked on the series added before it.
        /// </summary>
        private static AreaSeries getNewAreaSeries(string displayName, Color strokeColor, Color fillColor, System.Collections.IList itemsSource)
        {
            return new AreaSeries
            {
                DisplayName = displayName,
                Stroke = strokeColor,
                Fill = fillColor,
                CombineMode = ChartSeriesCombineMode.None,
                ItemsSource = itemsSource,
                ValueBinding = new PropertyNameDataPointBinding(nameof(ChartDataPoint.YValue)),
                CategoryBinding = new PropertyNameDataPointBinding(nameof(ChartDataPoint.XValue))
            };
        }
    }
}
