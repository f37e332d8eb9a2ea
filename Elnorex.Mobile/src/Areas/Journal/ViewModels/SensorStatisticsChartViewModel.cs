/*
 * Builds the min, average and max chart series for one sensor, either from a supplied per-date
 * statistics dictionary or, for a single day, from hourly points fetched through the cloud API.
 * The constructor only captures its inputs and sets the title, icon and first subtitle. Init must
 * be awaited afterwards to fill the three series and clear IsLoading. When the dictionary holds
 * usable statistics for exactly one date, Init switches to that day and fetches hourly data
 * instead. Every value passes through getChartDataPoint, which converts it by unit of measure or
 * particle sensor before it is plotted.
 */
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;

using Elnorex.Models.Api;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ChartDataPoint = Elnorex.Mobile.Models.ChartDataPoint;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using SensorStatistics = Elnorex.Models.Api.SensorStatistics;

namespace Elnorex.Mobile.Areas.Journal.ViewModels
{
    class SensorStatisticsChartViewModel : BaseViewModel
    {
        readonly Guid _sensorId;
        DateTime _selectedDate;
        readonly DayNightOption _dayNightOption;
        /// <summary>
        /// Keyed by date; null means a single-day view of the selected date.
        /// </summary>
        readonly IDictionary<DateTime, SensorStatistics> _sensorStatistics;
        readonly ICloudApiClient _cloudApiClient;
        readonly ISensorReadingConverter _sensorReadingConverter;
        readonly ParticleSensor _particleSensor;

        ObservableCollection<ChartDataPoint> _minDataPoints;
        ObservableCollection<ChartDataPoint> _avgDataPoints;
        ObservableCollection<ChartDataPoint> _maxDataPoints;

        readonly UnitOfMeasure? _unitOfMeasure;
        readonly DataPointMetric? _dataPointMetric;

        readonly IAlertHandler _alertHandler;

        #region Public Properties

        public string Title { get; set; }

        public ImageSource TitleIconImageSource { get; set; }

        public string Subtitle { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        /// <summary>
        /// True when no dictionary was given; Init also sets it when it falls back to hourly API
        /// data.
        /// </summary>
        public bool IsDayView { get; private set; }

        /// <summary>
        /// Starts true so the view shows loading until Init has assigned the series.
        /// </summary>
        bool _isLoading = true;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ObservableCollection<ChartDataPoint> MinDataPoints
        {
            get { return _minDataPoints; }
            set
            {
                _minDataPoints = value;
                OnPropertyChanged(nameof(MinDataPoints));
            }
        }

        public ObservableCollection<ChartDataPoint> AvgDataPoints
        {
            get { return _avgDataPoints; }
            set
            {
                _avgDataPoints = value;
                OnPropertyChanged(nameof(AvgDataPoints));
            }
        }

        public ObservableCollection<ChartDataPoint> MaxDataPoints
        {
            get { return _maxDataPoints; }
            set
            {
                _maxDataPoints = value;
                OnPropertyChanged(nameof(MaxDataPoints));
            }
        }

        #endregion

        #region Constructor

        public SensorStatisticsChartViewModel(
            SensorStatisticViewModel sensorStatisticViewModel,
            DateTime selectedDate,
            DayNightOption dayNightOption,
            IDictionary<DateTime, SensorStatistics> sensorStatistics,
            ICloudApiClient cloudApiClient, 
            ISensorReadingConverter sensorReadingConverter,
            IAlertHandler alertHandler)
        {
            _alertHandler = alertHandler;
            IsDayView = sensorStatistics == null;

            Title = sensorStatisticViewModel.SensorName;
            // Any option other than Day gets the moon icon.
            TitleIconImageSource = dayNightOption == DayNightOption.Day ? "sun.png" : "moon.png";

            // The range uses every key, including keys whose statistics are null; Init narrows it
            // to usable entries.
            Subtitle = sensorStatistics == null ? selectedDate.ToString("d") : $"{sensorStatistics.Keys.Min():d} - {sensorStatistics.Keys.Max():d}";

            _sensorId = sensorStatisticViewModel.SensorId;
            _selectedDate = selectedDate;
            _dayNightOption = dayNightOption;
            _sensorStatistics = sensorStatistics;
            _cloudApiClient = cloudApiClient;
            _sensorReadingConverter = sensorReadingConverter;
            _particleSensor = sensorStatisticViewModel.ParticleSensor;

            _unitOfMeasure = sensorStatisticViewModel.UnitOfMeasure;
            _dataPointMetric = sensorStatisticViewModel.DataPointMetric;
        }
        #endregion

        #region Init

        public async Task Init()
        {
            IEnumerable<ChartDataPoint> minChartDataPoints = null;
            IEnumerable<ChartDataPoint> avgChartDataPoints = null;
            IEnumerable<ChartDataPoint> maxChartDataPoints = null;

            bool getDataPointsFromApi = false;

            if (_sensorStatistics != null)
            {
                // Only dates with non-null statistics are charted. The Select queries below are
                // lazy, so Count, First, Min and Max each re-run the conversion.
                var dateTimeRange = _sensorStatistics.Keys.Where(t => _sensorStatistics[t] != null).ToArray();

                if (_dayNightOption == DayNightOption.Day)
                {
                    // A missing day or night value is plotted as 0 rather than skipped.
                    minChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].DayMin.GetValueOrDefault()));
                    avgChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].DayAvg.GetValueOrDefault()));
                    maxChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].DayMax.GetValueOrDefault()));
                }
                else if (_dayNightOption == DayNightOption.Night)
                {
                    minChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].NightMin.GetValueOrDefault()));
                    avgChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].NightAvg.GetValueOrDefault()));
                    maxChartDataPoints = dateTimeRange.Select(t => getChartDataPoint(t, _sensorStatistics[t].NightMax.GetValueOrDefault()));
                }

                // For example, two keys with one null entry leave a single date, so that date
                // becomes the selected day and its hourly data is loaded.
                if (avgChartDataPoints.Count() == 1)
                {
                    // getChartDataPoint stores the date as XValue, so the cast recovers it.
                    _selectedDate = (DateTime) avgChartDataPoints.First().XValue;

                    Subtitle = _selectedDate.ToString("d");
                    getDataPointsFromApi = true;
                }
                else if (avgChartDataPoints.Any())
                {
                    var startDate = avgChartDataPoints.Min(p => (DateTime)p.XValue);
                    var endDate = avgChartDataPoints.Max(p => (DateTime)p.XValue);

                    Subtitle = $"{startDate:d} - {endDate:d}";
                }

                // Subtitle is a plain auto-property, so the view is notified here by hand.
                OnPropertyChanged(nameof(Subtitle));
            }
            else
            {
                getDataPointsFromApi = true;
            }

            if (getDataPointsFromApi)
            {
                // IsDayView is now true even when a dictionary was supplied.
                IsDayView = true;

                IEnumerable<JournalDataPointHourly> journalDataPointHourlies = null;

                try
                {
                    // The result is materialised once so the three series below don't re-enumerate
                    // it; a null response leaves the variable null.
                    journalDataPointHourlies = (await _cloudApiClient.GetJournalDataPointHourlies(
                        _sensorId,
                        Date.GetIdFromDateTime(_selectedDate),
                        _dayNightOption))?.ToArray();
                }
                catch (Exception)
                {
                    // Any failure is reported and loading continues with empty data, so IsLoading
                    // still ends false.
                    await _alertHandler.DisplayAlert("Faild to load chart data from the server");
                }

                if (journalDataPointHourlies == null)
                    journalDataPointHourlies = new JournalDataPointHourly[0];

                // Midnight of the selected day; each hourly point is offset from it, e.g. Hour 14
                // and Minute 30 give 14:30 that day.
                var kindUtcDateTime = new DateTime(_selectedDate.Year, _selectedDate.Month, _selectedDate.Day, 0, 0, 0, DateTimeKind.Local);

                minChartDataPoints = journalDataPointHourlies.Select(h => getChartDataPoint(kindUtcDateTime.AddHours(h.Hour).AddMinutes(h.Minute), h.MinValue));
                avgChartDataPoints = journalDataPointHourlies.Select(h => getChartDataPoint(kindUtcDateTime.AddHours(h.Hour).AddMinutes(h.Minute), h.AvgValue));
                maxChartDataPoints = journalDataPointHourlies.Select(h => getChartDataPoint(kindUtcDateTime.AddHours(h.Hour).AddMinutes(h.Minute), h.MaxValue));
            }

            // Each series is sorted by XValue ascending so the chart draws points in time order.
            MinDataPoints = new ObservableCollection<ChartDataPoint>(minChartDataPoints?.OrderBy(p => p.XValue));
            AvgDataPoints = new ObservableCollection<ChartDataPoint>(avgChartDataPoints?.OrderBy(p => p.XValue));
            MaxDataPoints = new ObservableCollection<ChartDataPoint>(maxChartDataPoints?.OrderBy(p => p.XValue));

            // Cleared only after all three series have been assigned.
            IsLoading = false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// With a unit of measure, the value is converted to that unit with the metric. Otherwise
        /// it is converted through the particle sensor. The result is cast to double for the chart.
        /// </summary>
        private ChartDataPoint getChartDataPoint(DateTime dateTime, decimal value)
        {
            return _unitOfMeasure.HasValue ?
                new ChartDataPoint(dateTime, (double)_sensorReadingConverter.GetConvertedValue(value, _unitOfMeasure.Value, _dataPointMetric)) :
                new ChartDataPoint(dateTime, (double)_sensorReadingConverter.GetConvertedValue(value, _particleSensor, false));
        }
        #endregion
    }
}
