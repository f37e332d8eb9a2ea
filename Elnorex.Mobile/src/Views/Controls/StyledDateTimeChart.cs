/*
 * The app's date-time chart: a cartesian chart with a date-time horizontal axis (label format,
 * major step and its unit) and a numeric vertical axis. The vertical range is fixed where
 * VerticalAxisMinimum / VerticalAxisMaximum are set, 0..1 for on/off sensors, and otherwise fitted
 * to the values of the series with a margin of a tenth of their spread; a chart built with
 * verticalAxisStartsAtZero keeps zero in range for values that are all positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Models;
using Elnorex.Models.Operational;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    /// <summary>
    /// The axis properties cast HorizontalAxis and VerticalAxis to the types the constructor sets,
    /// so replacing either axis with another type makes those casts throw.
    /// </summary>
    public class StyledDateTimeChart : RadCartesianChart
    {
        /// <summary>
        /// A null ParticleSensor means no sensor, so no 0..1 range is applied.
        /// </summary>
        public static readonly BindableProperty ParticleSensorProperty = BindableProperty.Create(
            nameof(ParticleSensor), typeof(ParticleSensor?), typeof(StyledDateTimeChart), null,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).UpdateVerticalAxisScale());

        public static readonly BindableProperty DateTimeLabelFormatProperty = BindableProperty.Create(
            nameof(DateTimeLabelFormat), typeof(string), typeof(StyledDateTimeChart), null,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).HorizontalDateTimeAxis.LabelFormat = (string)newValue);

        /// <summary>
        /// Callbacks run only on a change, so these defaults (Hour, 1) have to match the axis the
        /// constructor creates.
        /// </summary>
        public static readonly BindableProperty DateTimeMajorStepUnitProperty = BindableProperty.Create(
            nameof(DateTimeMajorStepUnit), typeof(TimeInterval), typeof(StyledDateTimeChart), TimeInterval.Hour,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).HorizontalDateTimeAxis.MajorStepUnit = (TimeInterval)newValue);

        public static readonly BindableProperty DateTimeMajorStepProperty = BindableProperty.Create(
            nameof(DateTimeMajorStep), typeof(double), typeof(StyledDateTimeChart), 1d,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).HorizontalDateTimeAxis.MajorStep = (double)newValue);

        /// <summary>
        /// NaN stands for "not fixed", and setting NaN again releases the limit to fitting.
        /// </summary>
        public static readonly BindableProperty VerticalAxisMinimumProperty = BindableProperty.Create(
            nameof(VerticalAxisMinimum), typeof(double), typeof(StyledDateTimeChart), double.NaN,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).UpdateVerticalAxisScale());

        public static readonly BindableProperty VerticalAxisMaximumProperty = BindableProperty.Create(
            nameof(VerticalAxisMaximum), typeof(double), typeof(StyledDateTimeChart), double.NaN,
            propertyChanged: (bindable, oldValue, newValue) => ((StyledDateTimeChart)bindable).UpdateVerticalAxisScale());

        private readonly bool _verticalAxisStartsAtZero;

        public StyledDateTimeChart() : this(true)
        {
        }

        public StyledDateTimeChart(bool verticalAxisStartsAtZero)
        {
            _verticalAxisStartsAtZero = verticalAxisStartsAtZero;

            HorizontalAxis = new DateTimeContinuousAxis { MajorStepUnit = TimeInterval.Hour, MajorStep = 1 };
            VerticalAxis = new NumericalAxis();
            BackgroundColor = Color.White;

            // Only adding or removing a series refits the range. A changed ItemsSource or changed
            // values inside an existing series do not, so UpdateVerticalAxisScale has to be called
            // then.
            Series.CollectionChanged += (sender, args) => UpdateVerticalAxisScale();
        }

        public DateTimeContinuousAxis HorizontalDateTimeAxis => (DateTimeContinuousAxis)HorizontalAxis;

        public NumericalAxis VerticalNumericalAxis => (NumericalAxis)VerticalAxis;

        public ParticleSensor? ParticleSensor
        {
            get => (ParticleSensor?)GetValue(ParticleSensorProperty);
            set => SetValue(ParticleSensorProperty, value);
        }

        public string DateTimeLabelFormat
        {
            get => (string)GetValue(DateTimeLabelFormatProperty);
            set => SetValue(DateTimeLabelFormatProperty, value);
        }

        public TimeInterval DateTimeMajorStepUnit
        {
            get => (TimeInterval)GetValue(DateTimeMajorStepUnitProperty);
            set => SetValue(DateTimeMajorStepUnitProperty, value);
        }

        public double DateTimeMajorStep
        {
            get => (double)GetValue(DateTimeMajorStepProperty);
            set => SetValue(DateTimeMajorStepProperty, value);
        }

        public double VerticalAxisMinimum
        {
            get => (double)GetValue(VerticalAxisMinimumProperty);
            set => SetValue(VerticalAxisMinimumProperty, value);
        }

        public double VerticalAxisMaximum
        {
            get => (double)GetValue(VerticalAxisMaximumProperty);
            set => SetValue(VerticalAxisMaximumProperty, value);
        }

        /// <summary>
        /// Sets the vertical range again from the fixed limits, the sensor and the values now in
        /// the series (call it when the values change).
        /// </summary>
        public void UpdateVerticalAxisScale()
        {
            double? minimum = double.IsNaN(VerticalAxisMinimum) ? (double?)null : VerticalAxisMinimum;
            double? maximum = double.IsNaN(VerticalAxisMaximum) ? (double?)null : VerticalAxisMaximum;

            // Only the limits that are not fixed take 0 and 1, so a fixed maximum of 5 on a binary
            // sensor stays 5.
            if (ParticleSensor.HasValue && ParticleSensor.Value.IsBinary())
            {
                minimum = minimum ?? 0;
                maximum = maximum ?? 1;
            }

            var values = getValues().ToList();
            // When both limits are fixed the values are not needed. When there are no values, a
            // limit that is not fixed is assigned as null.
            if (values.Count > 0 && (minimum == null || maximum == null))
            {
                var low = values.Min();
                var high = values.Max();
                // Only an all-positive low moves to zero; negative data is left alone, for example
                // -10..-2 gives a margin of 0.8 and a range of -10.8..-1.2.
                if (_verticalAxisStartsAtZero && low > 0)
                    low = 0;

                // Example: values 20..30 starting at zero give low 0, margin 3 and a range of
                // 0..33; without starting at zero the margin is 1 and the range 19..31. Flat data
                // has no spread: all 5 without zero gives a margin of max(0.5, 1) = 1 and a range
                // of 4..6, and all 0 gives 0..1.
                var margin = high > low ? (high - low) / 10 : Math.Max(Math.Abs(high) / 10, 1);
                if (minimum == null)
                    minimum = _verticalAxisStartsAtZero && low == 0 ? 0 : low - margin;
                if (maximum == null)
                    maximum = high + margin;
            }

            VerticalNumericalAxis.Minimum = minimum;
            VerticalNumericalAxis.Maximum = maximum;
        }

        /// <summary>
        /// Only ChartDataPoint items are counted and items of other types are skipped. NaN and
        /// infinite values are dropped so that they cannot decide Min or Max.
        /// </summary>
        private IEnumerable<double> getValues()
            => Series.Where(s => s.ItemsSource != null)
                .SelectMany(s => s.ItemsSource.OfType<ChartDataPoint>())
                .Select(p => p.YValue)
                .Where(v => !double.IsNaN(v) && !double.IsInfinity(v));
    }
}
