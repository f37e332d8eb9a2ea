/*
 * Builds a lighting chart for one fixture from its schedule nodes on the selected controller, with
 * throttle plotted over time. Refresh sorts the nodes by time and works out the controller's local
 * time from its time-zone settings. It then hands both to setCurrentTimeDataPoints, which finds
 * the pair of nodes around that time and linearly interpolates the throttle. The result is a short
 * horizontal marker at that throttle level, centred on the current time.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Elnorex.Services;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public class LightingDashboardViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly ILightFixtureService _lightFixtureService;
        private readonly Guid _deviceId;
        private ObservableCollection<ChartDataPoint> _chartDataPoints;
        private ObservableCollection<ChartDataPoint> _currentTimeDataPoints;
        public string Name { get; }

        public ObservableCollection<ChartDataPoint> ChartDataPoints
        {
            get => _chartDataPoints;
            set
            {
                _chartDataPoints = value;
                OnPropertyChanged(nameof(ChartDataPoints));
            }
        }

        public ObservableCollection<ChartDataPoint> CurrentTimeDataPoints
        {
            get => _currentTimeDataPoints;
            set
            {
                _currentTimeDataPoints = value;
                OnPropertyChanged(nameof(CurrentTimeDataPoints));
            }
        }

        public LightingDashboardViewModel(IApplicationService applicationService, ILightFixtureService lightFixtureService,
            Guid deviceId, string name)
        {
            _applicationService = applicationService;
            _lightFixtureService = lightFixtureService;
            _deviceId = deviceId;
            Name = name;
        }

        public void Refresh()
        {
            var selectedController = _applicationService.SelectedController;

            // With no controller selected, both collections keep whatever they held before.
            if (selectedController == null) return;

            // The query is materialized into an array because it is enumerated twice, once for the
            // marker and once for the chart.
            var chartDataPoints = _lightFixtureService.GetScheduleNodes(selectedController, _deviceId)
                .OrderBy(n => n.DateTime)
                .Select(n => new ChartDataPoint(n.DateTime, n.Throttle))
                .ToArray();

            var currentDateTime = Container.GetAdjustedTimestamp(DateTimeProvider.UtcNow(),
                selectedController.TimeZoneOffset, selectedController.TimeZoneObservesDaylightSaving,
                Container.IsTimeZoneInEurope(selectedController.TimeZoneId));
            // The marker is set before the chart collection is replaced.
            setCurrentTimeDataPoints(chartDataPoints, currentDateTime);
            ChartDataPoints = new ObservableCollection<ChartDataPoint>(chartDataPoints);
        }

        private void setCurrentTimeDataPoints(IEnumerable<ChartDataPoint> chartDataPoints,
            DateTime currentControllerTime)
        {
            ChartDataPoint previousChartDataPoint;
            ChartDataPoint nextChartDataPoint = null;

            // Without a match the loop ends without assigning, so CurrentTimeDataPoints keeps its
            // earlier value. That happens with fewer than two nodes, or when the current time is
            // before the first node or at or after the last one.
            foreach (var chartDataPoint in chartDataPoints)
            {
                // The first node only seeds the pair; comparisons start from the second.
                if (nextChartDataPoint == null)
                {
                    nextChartDataPoint = chartDataPoint;
                    continue;
                }

                previousChartDataPoint = nextChartDataPoint;
                nextChartDataPoint = chartDataPoint;

                // The interval is half-open, from prev inclusive to next exclusive. Two nodes with
                // the same time can never match, so the span below is never zero. XValue must hold
                // a DateTime for the casts.
                if (currentControllerTime < (DateTime)previousChartDataPoint.XValue ||
                    currentControllerTime >= (DateTime)nextChartDataPoint.XValue) continue;

                var currentDataPointTimeSinceStart =
                    currentControllerTime - (DateTime)previousChartDataPoint.XValue;
                var chartTimeBetweenDataPoints =
                    (DateTime)nextChartDataPoint.XValue - (DateTime)previousChartDataPoint.XValue;
                var throttleBetweenDataPoints =
                    nextChartDataPoint.YValue - previousChartDataPoint.YValue;
                var currentTimePercentComplete =
                    currentDataPointTimeSinceStart.TotalSeconds / chartTimeBetweenDataPoints.TotalSeconds;
                // For example, with nodes at 06:00 (0) and 08:00 (100) and a current time of
                // 07:30: 90 of 120 minutes is 0.75, and 0 + 100 × 0.75 gives 75.
                var currentYValue =
                    previousChartDataPoint.YValue +
                    throttleBetweenDataPoints * currentTimePercentComplete;
                // The marker spans 12 minutes either side of now at a constant height, so for the
                // example above it runs from 07:18 to 07:42 at 75.
                var before = new ChartDataPoint(currentControllerTime.AddMinutes(-12), currentYValue);
                var after = new ChartDataPoint(currentControllerTime.AddMinutes(12), currentYValue);

                CurrentTimeDataPoints = new ObservableCollection<ChartDataPoint> { before, after };
                break;
            }
        }
    }
}
