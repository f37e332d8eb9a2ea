/*
 * One sensor row or gauge of the dashboard, updated in place as readings arrive: the sensor, its
 * reading text and recent points, the day's low and high, and the gauge's scale (GaugeStep divides
 * it into five; the low-high band is kept inside the scale).
 */
using System;
using System.Collections.ObjectModel;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.Models
{
    public class SensorReadingView : BaseViewModel
    {
        /// <summary>
        /// The number of equal steps GaugeStep cuts the range between GaugeMinimum and GaugeMaximum
        /// into.
        /// </summary>
        public const int GaugeSteps = 5;

        private string _name;
        private string _moduleSerialNumber;
        private string _sensorSerialNumber;
        private string _formattedReading;
        private ObservableCollection<ChartDataPoint> _dataPoints;
        private bool _isDisabled;
        private decimal _reading;
        private decimal _lowReading;
        private decimal _highReading;
        private string _formattedLowReading;
        private string _formattedHighReading;
        private decimal _gaugeMinimum;
        private decimal _gaugeMaximum;

        public Guid SensorId { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public UnitOfMeasure? CalibrationUnitOfMeasure { get; set; }
        public DataPointMetric? CalibrationDataPointMetric { get; set; }
        /// <summary>
        /// These plain auto-properties raise no PropertyChanged, so a view bound to them does not
        /// see later changes.
        /// </summary>
        public bool IsVisible { get; set; } = true;
        public int SortId { get; set; }

        public string Name { get => _name; set => set(ref _name, value); }
        public string ModuleSerialNumber { get => _moduleSerialNumber; set => set(ref _moduleSerialNumber, value); }
        public string SensorSerialNumber { get => _sensorSerialNumber; set => set(ref _sensorSerialNumber, value); }
        public ObservableCollection<ChartDataPoint> DataPoints { get => _dataPoints; set => set(ref _dataPoints, value); }
        public bool IsDisabled { get => _isDisabled; set => set(ref _isDisabled, value); }
        public decimal Reading { get => _reading; set => set(ref _reading, value); }
        public string FormattedLowReading { get => _formattedLowReading; set => set(ref _formattedLowReading, value); }
        public string FormattedHighReading { get => _formattedHighReading; set => set(ref _formattedHighReading, value); }

        /// <summary>
        /// The setter also notifies GaugeReadingFontSize, because the font size depends on the
        /// text's length; that second notice is raised even when set skips an unchanged value.
        /// </summary>
        public string FormattedReading
        {
            get => _formattedReading;
            set
            {
                set(ref _formattedReading, value);
                OnPropertyChanged(nameof(GaugeReadingFontSize));
            }
        }

        /// <summary>
        /// A new low reading moves the clamped GaugeLowReading too, so both are notified.
        /// </summary>
        public decimal LowReading
        {
            get => _lowReading;
            set
            {
                set(ref _lowReading, value);
                OnPropertyChanged(nameof(GaugeLowReading));
            }
        }

        public decimal HighReading
        {
            get => _highReading;
            set
            {
                set(ref _highReading, value);
                OnPropertyChanged(nameof(GaugeHighReading));
            }
        }

        /// <summary>
        /// GaugeStep and both clamped readings depend on the scale, so each bound of the scale
        /// re-raises all three.
        /// </summary>
        public decimal GaugeMinimum
        {
            get => _gaugeMinimum;
            set
            {
                set(ref _gaugeMinimum, value);
                onGaugeScaleChanged();
            }
        }

        public decimal GaugeMaximum
        {
            get => _gaugeMaximum;
            set
            {
                set(ref _gaugeMaximum, value);
                onGaugeScaleChanged();
            }
        }

        /// <summary>
        /// Worked example: minimum 10 and maximum 60 give (60 - 10) / 5 = 10. When the maximum is
        /// not above the minimum (both 0, or inverted), the step is 1, so it is never zero or
        /// negative.
        /// </summary>
        public decimal GaugeStep => GaugeMaximum > GaugeMinimum ? (GaugeMaximum - GaugeMinimum) / GaugeSteps : 1;

        public decimal GaugeLowReading => clampToGauge(LowReading);

        public decimal GaugeHighReading => clampToGauge(HighReading);

        /// <summary>
        /// Long reading texts (several digits and a unit) get a smaller font to fit the gauge.
        /// </summary>
        public double GaugeReadingFontSize => (FormattedReading?.Length ?? 0) > 8 ? Styles.MediumLabelFontSize : Styles.LargeLabelFontSize;

        /// <summary>
        /// The file name is the sensor type's enum name in lower case with ".png" added.
        /// </summary>
        public ImageSource IconImageSource => ImageSource.FromFile(ParticleSensor.GetSensorType().ToString().ToLowerInvariant() + ".png");

        /// <summary>
        /// The value is raised to at least GaugeMinimum, then capped at the larger of the two
        /// bounds. With 0..50, a low of -3 gives 0 and a high of 72 gives 50. With an inverted
        /// scale, 20..10, the value 15 gives 20, so the result never falls below GaugeMinimum.
        /// </summary>
        private decimal clampToGauge(decimal value) => Math.Min(Math.Max(value, GaugeMinimum), Math.Max(GaugeMaximum, GaugeMinimum));

        private void onGaugeScaleChanged()
        {
            OnPropertyChanged(nameof(GaugeStep));
            OnPropertyChanged(nameof(GaugeLowReading));
            OnPropertyChanged(nameof(GaugeHighReading));
        }

        /// <summary>
        /// CallerMemberName fills in the property name, so this must be called directly from the
        /// property's own setter.
        /// </summary>
        private void set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // An equal value is neither stored nor announced, so a repeated identical reading
            // raises no PropertyChanged.
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
