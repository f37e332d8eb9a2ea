/*
 * Holds what a single chart binds to: title, axis label format and step, a refreshing flag, the
 * data points, and the lowest and highest Y values as formatted text. Min and max are recomputed
 * whenever DataPoints is replaced or its collection changes. Replacing the collection moves the
 * change handler from the old one to the new. Formatting goes by unit of measure when one is set,
 * otherwise by particle sensor.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services;
using Telerik.XamarinForms.Chart;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
  internal class SensorReadingChartViewModel : BaseViewModel
  {
    private readonly ISensorReadingFormatter _sensorReadingFormatter;

    private ObservableCollection<ChartDataPoint> _dataPoints;
    private bool _isRefreshing;
    private string _formattedMin;
    private string _formattedMax;
    private double _dateTimeMajorStep;

    public ParticleSensor ParticleSensor { get; set; }
    public UnitOfMeasure? UnitOfMeasure { get; set; }
    public DataPointMetric? DataPointMetric { get; set; }
    public string? Title { get; set; }
    public string? DateTimeLabelFormat { get; set; }
    public TimeInterval DateTimeMajorStepUnit { get; set; }

    public double DateTimeMajorStep
    {
      get { return _dateTimeMajorStep; }
      set
      {
        // Unlike the other setters, this one raises a change only when the value actually differs.
        if (value.Equals(_dateTimeMajorStep)) return;
        _dateTimeMajorStep = value;
        OnPropertyChanged(nameof(DateTimeMajorStep));
      }
    }

    public bool IsRefreshing
    {
      get { return _isRefreshing; }
      set
      {
        _isRefreshing = value;
        OnPropertyChanged(nameof(IsRefreshing));
      }
    }

    public ObservableCollection<ChartDataPoint> DataPoints
    {
      get { return _dataPoints; }
      set
      {
        // Detaching first stops edits to a replaced collection from changing this chart's min and
        // max.
        if (_dataPoints != null)
        {
          _dataPoints.CollectionChanged -= dataPoints_OnCollectionChanged;
        }

        _dataPoints = value;
        OnPropertyChanged(nameof(DataPoints));

        if (_dataPoints != null)
        {
          _dataPoints.CollectionChanged += dataPoints_OnCollectionChanged;
        }

        updateMinMax();
      }
    }

    public string? FormattedMin
    {
      get { return _formattedMin; }
      set
      {
        _formattedMin = value;
        OnPropertyChanged(nameof(FormattedMin));
      }
    }

    public string? FormattedMax
    {
      get { return _formattedMax; }
      set
      {
        _formattedMax = value;
        OnPropertyChanged(nameof(FormattedMax));
      }
    }

    public SensorReadingChartViewModel(ISensorReadingFormatter sensorReadingFormatter)
    {
      _sensorReadingFormatter = sensorReadingFormatter;
    }

    private void dataPoints_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      updateMinMax();
    }

    /// <summary>
    /// For Y values 3.2, 7.5 and 5.0, FormattedMin formats 3.2 and FormattedMax formats 7.5. A null
    /// or empty collection sets both to null. A formatting exception is swallowed, which leaves the
    /// previous strings in place.
    /// </summary>
    private void updateMinMax()
    {
      var dataPointValues = _dataPoints?.Select(p => p.YValue).ToArray();
      try
      {
        if (dataPointValues == null || !_dataPoints.Any())
        {
          FormattedMin = null;
          FormattedMax = null;
        }
        else if (UnitOfMeasure != null)
        {
          FormattedMin = _sensorReadingFormatter.Format((decimal) dataPointValues.Min(), UnitOfMeasure.Value);
          FormattedMax = _sensorReadingFormatter.Format((decimal) dataPointValues.Max(), UnitOfMeasure.Value);
        }
        else
        {
          FormattedMin = _sensorReadingFormatter.Format((decimal) dataPointValues.Min(), ParticleSensor);
          FormattedMax = _sensorReadingFormatter.Format((decimal) dataPointValues.Max(), ParticleSensor);
        }
      }
      catch (Exception exc)
      {
        // This exception can happen if the view model is being used to update the bound view after the bound view is disposed
      }
    }
  }
}
