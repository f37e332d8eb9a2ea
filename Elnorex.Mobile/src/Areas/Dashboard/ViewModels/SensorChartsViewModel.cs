/*
 * Builds four time-windowed charts for one sensor: a real-time chart fed by live reading events,
 * and three historical charts filled from the cloud API. The constructor creates all four, selects
 * the real-time chart and marks the historical ones as refreshing. LoadHistoricalCharts then fills
 * the ten- and sixty-duration series and a 24-hour series assembled from hourly journal records
 * for yesterday and today. Once StartSensorReadingUpdates subscribes, each updater event goes to a
 * worker task, is filtered to this sensor's reading, and is marshalled to the main thread. There
 * the reading is appended and points older than thirty seconds are trimmed. A lock plus a
 * listening flag stop appends from landing after StopSensorReadingUpdates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Telerik.XamarinForms.Chart;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
  internal class SensorChartsViewModel : BaseViewModel
  {
    private readonly ISensorReadingsUpdater _sensorReadingsUpdater;
    private readonly ICloudApiClient _cloudApiClient;
    private readonly ISensorReadingFormatter _sensorReadingFormatter;
    private readonly ISensorReadingConverter _sensorReadingConverter;
    /// <summary>
    /// Identity copied from the view: the sensor id keys the API calls, the module serial finds the
    /// controller, and the particle sensor and both serials together pick this sensor's reading out
    /// of each update.
    /// </summary>
    private readonly Guid _sensorId;
    private readonly ParticleSensor _particleSensor;
    /// <summary>
    /// When set, values are converted and formatted by unit of measure and metric; when null, the
    /// particle sensor decides instead.
    /// </summary>
    private readonly UnitOfMeasure? _unitOfMeasure;
    private readonly DataPointMetric? _dataPointMetric;
    private readonly string _moduleSerialNumber;
    private readonly string _sensorSerialNumber;

    /// <summary>
    /// Only this chart receives live readings; the other three are filled once by
    /// LoadHistoricalCharts.
    /// </summary>
    private readonly SensorReadingChartViewModel _realTimeSensorReadingChartViewModel;
    private readonly SensorReadingChartViewModel _sensorReadingChartViewModel2;
    private readonly SensorReadingChartViewModel _sensorReadingChartViewModel3;
    private readonly SensorReadingChartViewModel _sensorReadingChartViewModel4;

    private SensorReadingChartViewModel _currentSensorReadingChartViewModel;
    private IList<SensorReadingChartViewModel> _sensorReadingChartViewModels;
    /// <summary>
    /// Read under _dataPointsLock in addSensorReadingToChart, so a reading queued before
    /// StopSensorReadingUpdates is dropped instead of appended.
    /// </summary>
    private bool _isListeningForUpdates;

    private const string _realTimeChartTitle = "SENSOR READINGS (Real Time)";
    private const string _lastTenMinutesChartTitle = "SENSOR READINGS (Last 10 Minutes)";
    private const string _lastHourChartTitle = "SENSOR READINGS (Last Hour)";
    private const string _last24HoursChartTitle = "SENSOR READINGS (Last 24 Hours)";

    public IList<SensorReadingChartViewModel> SensorReadingChartViewModels
    {
      get { return _sensorReadingChartViewModels; }
      set
      {
        _sensorReadingChartViewModels = value;
        OnPropertyChanged(nameof(SensorReadingChartViewModels));
      }
    }

    public SensorReadingChartViewModel CurrentSensorReadingChartViewModel
    {
      get { return _currentSensorReadingChartViewModel; }
      set
      {
        _currentSensorReadingChartViewModel = value;
        OnPropertyChanged(nameof(CurrentSensorReadingChartViewModel));
      }
    }

    public ISensorReadingsUpdater SensorReadingsUpdater => _sensorReadingsUpdater;

    /// <summary>
    /// Serializes addSensorReadingToChart so two readings never copy and replace the real-time
    /// points at the same time.
    /// </summary>
    private readonly object _dataPointsLock = new object();

    public SensorChartsViewModel(SensorReadingView sensorReadingView, string shortTimePattern, string longTimePattern,
      ISensorReadingsUpdater sensorReadingsUpdater, ICloudApiClient cloudApiClient,
      ISensorReadingFormatter sensorReadingFormatter, ISensorReadingConverter sensorReadingConverter)
    {
      _sensorId = sensorReadingView.SensorId;
      _particleSensor = sensorReadingView.ParticleSensor;
      _unitOfMeasure = sensorReadingView.CalibrationUnitOfMeasure;
      _dataPointMetric = sensorReadingView.CalibrationDataPointMetric;
      _moduleSerialNumber = sensorReadingView.ModuleSerialNumber;
      _sensorSerialNumber = sensorReadingView.SensorSerialNumber;

      _sensorReadingsUpdater = sensorReadingsUpdater;
      _cloudApiClient = cloudApiClient;
      _sensorReadingFormatter = sensorReadingFormatter;
      _sensorReadingConverter = sensorReadingConverter;

      // The real-time chart starts from the view's own points with a 10-second major step, so it
      // is not marked refreshing.
      _realTimeSensorReadingChartViewModel = getSensorReadingChart(_realTimeChartTitle, longTimePattern,
        TimeInterval.Second, 10, sensorReadingView.DataPoints);
      _realTimeSensorReadingChartViewModel.IsRefreshing = false;

      // Historical charts start with null points and IsRefreshing true until LoadHistoricalCharts
      // fills them.
      _sensorReadingChartViewModel2 = getSensorReadingChart(_lastTenMinutesChartTitle, shortTimePattern,
        TimeInterval.Second, 200.0, null);
      _sensorReadingChartViewModel3 = getSensorReadingChart(_lastHourChartTitle, shortTimePattern, TimeInterval.Minute,
        20.0, null);
      _sensorReadingChartViewModel4 = getSensorReadingChart(_last24HoursChartTitle, shortTimePattern, TimeInterval.Hour,
        8.0, null);

      CurrentSensorReadingChartViewModel = _realTimeSensorReadingChartViewModel;
      SensorReadingChartViewModels = new List<SensorReadingChartViewModel>
      {
        _realTimeSensorReadingChartViewModel,
        _sensorReadingChartViewModel2,
        _sensorReadingChartViewModel3,
        _sensorReadingChartViewModel4
      };
    }

    /// <summary>
    /// Fetches the three series one after another and clears each chart's refreshing flag as soon
    /// as its data is in, so earlier charts show while later ones load. On any failure every flag
    /// is cleared and the exception is swallowed; a chart whose fetch failed keeps its null points.
    /// </summary>
    public async Task LoadHistoricalCharts()
    {
      try
      {
        // The durations 10 and 60 go straight to GetChartDataPointsForSensor, which defines their
        // meaning.
        _sensorReadingChartViewModel2.DataPoints = await getChartDataPointCollection(10);
        _sensorReadingChartViewModel2.IsRefreshing = false;
        _sensorReadingChartViewModel3.DataPoints = await getChartDataPointCollection(60);
        _sensorReadingChartViewModel3.IsRefreshing = false;
        var chartDataPoints = await getTwentyFourHourDataPoints();
        _sensorReadingChartViewModel4.DataPoints = chartDataPoints;
        _sensorReadingChartViewModel4.IsRefreshing = false;
      }
      catch (Exception exc)
      {
        _sensorReadingChartViewModel2.IsRefreshing = false;
        _sensorReadingChartViewModel3.IsRefreshing = false;
        _sensorReadingChartViewModel4.IsRefreshing = false;
      }
    }

    /// <summary>
    /// Anchors on the newest real-time point's time, which is already in controller time, and falls
    /// back to UtcNow when there is none. Before hour 23, today's hourlies cannot span a full day,
    /// so yesterday's are fetched too. The result keeps only points later than the newest point
    /// minus one day; for example, if the latest point is today 14:00, points at or before
    /// yesterday 14:00 are dropped.
    /// </summary>
    private async Task<ObservableCollection<ChartDataPoint>> getTwentyFourHourDataPoints()
    {
      var realTimeChartLastPoint = _realTimeSensorReadingChartViewModel.DataPoints.LastOrDefault();
      var currentControllerDateTime = (DateTime?) realTimeChartLastPoint?.XValue ?? DateTime.UtcNow;

      var currentTimeOfDay = currentControllerDateTime.Hour;
      var chartDataPoints = new List<ChartDataPoint>();
      if (currentTimeOfDay < 23)
      {
        // If not yet in the last hour of the day, get data for yesterday
        var yesterdayDateId = Date.GetIdFromDateTime(currentControllerDateTime.AddDays(-1));
        var yesterdayJournals =
          await _cloudApiClient.GetJournalDataPointHourlies(_sensorId, yesterdayDateId, DayNightOption.Both);
        // A null reply from the API is treated as no records, so today's data still loads.
        yesterdayJournals ??= Array.Empty<Elnorex.Models.Api.JournalDataPointHourly>();
        chartDataPoints.AddRange(getChartDataPointCollection(currentControllerDateTime.Date.AddDays(-1),
          yesterdayJournals));
      }

      // Get data for today
      var todayDateId = Date.GetIdFromDateTime(currentControllerDateTime);
      var todaysJournals =
        await _cloudApiClient.GetJournalDataPointHourlies(_sensorId, todayDateId, DayNightOption.Both);
      todaysJournals ??= Array.Empty<Elnorex.Models.Api.JournalDataPointHourly>();
      chartDataPoints.AddRange(getChartDataPointCollection(currentControllerDateTime.Date, todaysJournals));

      if (chartDataPoints.Any())
      {
        var maxX = chartDataPoints.Max(cp => (DateTime) cp.XValue);
        var minTime = maxX.AddDays(-1);
        chartDataPoints = chartDataPoints.Where(cp => (DateTime) cp.XValue > minTime).ToList();
      }

      return new ObservableCollection<ChartDataPoint>(chartDataPoints);
    }

    /// <summary>
    /// Removing before adding keeps exactly one subscription even if this is called twice.
    /// </summary>
    public void StartSensorReadingUpdates()
    {
      _isListeningForUpdates = true;
      _sensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
      _sensorReadingsUpdater.SensorReadingsUpdated += sensorReadingsUpdater_OnSensorReadingsUpdated;
    }

    /// <summary>
    /// Unsubscribing does not recall events already on a worker or queued for the main thread; the
    /// cleared flag makes addSensorReadingToChart ignore them.
    /// </summary>
    public void StopSensorReadingUpdates()
    {
      _sensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
      _isListeningForUpdates = false;
    }

    /// <summary>
    /// Works on a copy and assigns it back, so the chart sees one DataPoints replacement and
    /// min/max are recomputed once per reading. A null reading, meaning no match in the update,
    /// returns before anything changes.
    /// </summary>
    private void addSensorReadingToChart(SensorReading sensorReading)
    { 
      lock (_dataPointsLock)
      {
        if (!_isListeningForUpdates)
        {
          return; // Don't add data to the chart because we've stopped listening for updates; avoid chart bring populated with datapoints it shouldn't have
        }

        var dataPoints = new ObservableCollection<ChartDataPoint>(_realTimeSensorReadingChartViewModel.DataPoints);
      
        if (sensorReading == null)
        {
          return;
        }

        var controller =
          SensorReading.FindControllerBySerialNumber(_sensorReadingsUpdater, _moduleSerialNumber);
        // Puts the live timestamp in the controller's timezone, the same clock the historical
        // series use.
        var readingDateTime = SensorReading.GetDateTimeInControllerTimezone(sensorReading.DateTime, _sensorReadingsUpdater, string.Empty, ref controller);

        dataPoints.Add(new ChartDataPoint(readingDateTime, (double) sensorReading.ConvertedCurrentReading));

        // Keeps a 30-second window: with a newest point at 12:00:45 the cutoff is 12:00:15, and
        // points at or before it are removed from the front. That only drops the old points
        // because the list is kept oldest first.
        var maxDateTime = dataPoints.Max(p => (DateTime) p.XValue);
        var minDateTime = maxDateTime;
        try
        {
          minDateTime = maxDateTime.AddSeconds(-30);
        }
        catch (Exception exc)
        {
        }

        while (dataPoints.Any(p => (DateTime) p.XValue <= minDateTime))
        {
          dataPoints.RemoveAt(0);
        }

        try
        {
          // Assigning the property rewires the collection-changed handler and recomputes the
          // formatted min and max.
          _realTimeSensorReadingChartViewModel.DataPoints = dataPoints;
        }
        catch (ObjectDisposedException exc)
        {
          // Do nothing; this can occur when the sensor page is exited but the sensor reading hasn't updated again yet
        }
      }
    }

    /// <summary>
    /// Sends the converter's current temperature, TDS, VPD and light-level units to the API and
    /// charts the returned values without further conversion. Timestamps move to controller time
    /// and the result is sorted ascending. The controller lookup happens once and is passed by ref
    /// so every point can reuse it.
    /// </summary>
    private async Task<ObservableCollection<ChartDataPoint>> getChartDataPointCollection(int duration)
    {
      var controller =
        SensorReading.FindControllerBySerialNumber(_sensorReadingsUpdater, _moduleSerialNumber);
      var temperatureUnitOfMeasure = _sensorReadingConverter.TemperatureUnitOfMeasure;
      var tdsUnitOfMeasure = _sensorReadingConverter.TdsUnitOfMeasure;
      var vpdUnitOfMeasure = _sensorReadingConverter.VpdUnitOfMeasure;
      var lightLevelUnitOfMeasure = _sensorReadingConverter.LightLevelUnitOfMeasure;
      var chartDataPoints =
        await _cloudApiClient.GetChartDataPointsForSensor(_sensorId, duration, temperatureUnitOfMeasure, 
          tdsUnitOfMeasure, vpdUnitOfMeasure, lightLevelUnitOfMeasure);
      var dataPointCollection = new ObservableCollection<ChartDataPoint>(chartDataPoints.Select(p =>
      {
        var dateTime = SensorReading.GetDateTimeInControllerTimezone(p.Timestamp, _sensorReadingsUpdater, string.Empty, ref controller);
        return getChartDataPoint(dateTime, p.Value);
      }).OrderBy(p => p.XValue));

      return dataPointCollection;
    }

    /// <summary>
    /// Each hourly record is placed at the given midnight plus its Hour and Minute. Its average
    /// value is converted, since journal values arrive unconverted, and the points are sorted by
    /// time.
    /// </summary>
    private IEnumerable<ChartDataPoint> getChartDataPointCollection(DateTime date,
      IEnumerable<Elnorex.Models.Api.JournalDataPointHourly> journalDataPointHourlies)
    {
      return journalDataPointHourlies
        .Select(p => getChartDataPoint(date.AddHours(p.Hour).AddMinutes(p.Minute), p.AvgValue, true))
        .OrderBy(p => p.XValue);
    }

    /// <summary>
    /// Only converts when asked. With a unit of measure set, it converts by unit and metric and
    /// discards the output unit; otherwise it converts by particle sensor.
    /// </summary>
    private ChartDataPoint getChartDataPoint(DateTime dateTime, decimal value, bool convertValue = false)
    {
      var xValue = dateTime;
      double yValue = (double) value;
      if (convertValue)
      {
        if (_unitOfMeasure != null)
        {
          yValue = (double) _sensorReadingConverter.GetConvertedValue(value, _unitOfMeasure.Value, _dataPointMetric,
            out _, false);
        }
        else
        {
          yValue = (double) _sensorReadingConverter.GetConvertedValue(value, _particleSensor, false);
        }
      }

      return new ChartDataPoint(xValue, yValue);
    }

    /// <summary>
    /// Converting zero here only serves to learn the output unit from the out parameter; the
    /// converted value is discarded. Without a calibration unit, the chart's unit stays null and
    /// formatting falls back to the particle sensor.
    /// </summary>
    private SensorReadingChartViewModel getSensorReadingChart(string title,
      string dateTimeLabelFormat,
      TimeInterval dateTimeMajorStepUnit,
      double dateTimeMajorStep,
      ObservableCollection<ChartDataPoint> chartDataPoints)
    {
      UnitOfMeasure? chartUnitOfMeasure = null;
      if (_unitOfMeasure != null)
      {
        var temperatureUnitOfMeasure = _sensorReadingConverter.GetConvertedValue(decimal.Zero, _unitOfMeasure.Value, _dataPointMetric, 
          out UnitOfMeasure newUom, false);
        chartUnitOfMeasure = newUom;
      }

      return new SensorReadingChartViewModel(_sensorReadingFormatter)
      {
        ParticleSensor = _particleSensor,
        UnitOfMeasure = chartUnitOfMeasure,
        DataPointMetric = _dataPointMetric,
        Title = title,
        DateTimeLabelFormat = dateTimeLabelFormat,
        DateTimeMajorStepUnit = dateTimeMajorStepUnit,
        DateTimeMajorStep = dateTimeMajorStep,
        IsRefreshing = true,
        DataPoints = chartDataPoints
      };
    }

    /// <summary>
    /// Takes the first reading matching particle sensor and both serials. It can be null, which
    /// addSensorReadingToChart ignores. The chart is touched on the main thread because its
    /// collection is bound to the UI.
    /// </summary>
    private void processUpdatedSensorReadings(SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
    {
      var sensorReading = sensorReadingsUpdatedEventArgs.SensorReadings.FirstOrDefault(r =>
        r.ParticleSensor == _particleSensor && r.ModuleSerialNumber == _moduleSerialNumber &&
        r.SensorSerialNumber == _sensorSerialNumber);

      Device.BeginInvokeOnMainThread(() => { addSensorReadingToChart(sensorReading); });
    }

    /// <summary>
    /// Hands work to the thread pool so the updater raising the event is not held up by filtering.
    /// </summary>
    private void sensorReadingsUpdater_OnSensorReadingsUpdated(object? sender,
      SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
    {
      Task.Run(() => { processUpdatedSensorReadings(sensorReadingsUpdatedEventArgs); });
    }
  }
}
