/*
 * Puts a slider under a text label so that a bound figure moves in fixed steps. Minimum, Maximum
 * and Value hold the real figures, while the inner slider counts steps, so each real figure is
 * divided by StepValue. A new Value is snapped down to a step multiple, shown in the label and
 * pushed to the slider. Slider moves are multiplied back into Value. The label uses the
 * sensor-reading formatter when a unit of measure is set, and otherwise shows the number followed
 * by Suffix.
 */
using System;
using System.ComponentModel;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Xamarin.Forms;
using Slider = Xamarin.Forms.Slider;

namespace Elnorex.Mobile.Views.Forms
{
	internal partial class LabeledSlider : LabeledControl
	{
		public static BindableProperty MinimumProperty =
			BindableProperty.Create("Minimum", typeof(double), typeof(LabeledSlider), default(double),
				BindingMode.OneWay, null, onMinimumChanged);

		public static BindableProperty MaximumProperty =
			BindableProperty.Create("Maximum", typeof(double), typeof(LabeledSlider), default(double),
				BindingMode.OneWay, null, onMaximumChanged);

		/// <summary>
		/// Two-way, so figures written back by updateValueFromSlider reach the bound source.
		/// </summary>
		public static BindableProperty ValueProperty =
			BindableProperty.Create("Value", typeof(double), typeof(LabeledSlider), default(double),
				BindingMode.TwoWay, null, onValueChanged);

		/// <summary>
		/// Defaults to 1, so slider positions equal the real figures until a larger step is set.
		/// </summary>
		public static BindableProperty StepValueProperty =
			BindableProperty.Create("StepValue", typeof(int), typeof(LabeledSlider), 1, BindingMode.OneWay, null,
				onStepValueChanged);

		public static BindableProperty SuffixProperty =
			BindableProperty.Create("Suffix", typeof(string), typeof(LabeledSlider), default(string),
				BindingMode.OneWay, null);

		public static BindableProperty UnitOfMeasureProperty =
			BindableProperty.Create("UnitOfMeasure", typeof(UnitOfMeasure?), typeof(LabeledSlider), default(UnitOfMeasure?),
				BindingMode.OneWay, null, onUnitOfMeasureChanged);

		private readonly Label _label;
		private readonly SensorReadingFormatter _sensorReadingFormatter;
		private readonly Slider _slider;

		public LabeledSlider() : this(null)
		{
		}

		public double Minimum
		{
			get { return (double) GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double) GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double Value
		{
			get { return (double) GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public int StepValue
		{
			get { return (int) GetValue(StepValueProperty); }
			set
			{
				// Zero or negative steps are dropped, so the change callbacks do not divide by
				// zero when the step is set through this property.
				if (value <= 0) return;

				SetValue(StepValueProperty, value);
			}
		}

		public string Suffix
		{
			get { return (string) GetValue(SuffixProperty); }
			set { SetValue(SuffixProperty, value); }
		}

		public UnitOfMeasure? UnitOfMeasure
		{
			get { return (UnitOfMeasure?) GetValue(UnitOfMeasureProperty); }
			set { SetValue(UnitOfMeasureProperty, value); }
		}

		/// <summary>
		/// Mirrors the base control's IsReadOnly onto the slider, disabling it while read-only.
		/// </summary>
		private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName != "IsReadOnly") return;
			_slider.IsEnabled = !IsReadOnly;
		}

		private static void onMaximumChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSlider labeledSlider)) return;

			// Rounds first and then divides as integers: Maximum 105.6 with StepValue 10 becomes
			// 106 / 10 = 10 steps.
			var value = (int) Math.Round((double) newValue);
			labeledSlider._slider.Maximum = (double) (value / labeledSlider.StepValue);
		}

		private static void onMinimumChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSlider labeledSlider)) return;

			var value = (int) Math.Round((double) newValue);
			labeledSlider._slider.Minimum = (double) (value / labeledSlider.StepValue);
		}

		private static void onStepValueChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSlider labeledSlider)) return;

			var stepValue = labeledSlider.StepValue;
			if (stepValue <= 0) return;

			// This division is in doubles, so Minimum 5 with StepValue 2 gives a slider minimum of
			// 2.5.
			labeledSlider._slider.Minimum = labeledSlider.Minimum / stepValue;
			labeledSlider._slider.Maximum = labeledSlider.Maximum / stepValue;
		}

		private static void onUnitOfMeasureChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSlider labeledSlider)) return;
			labeledSlider.UnitOfMeasure = (UnitOfMeasure?) newValue;
			// Redraws the label with Value cut to an int, without snapping it to the step.
			updateLabelText(labeledSlider, (int) labeledSlider.Value);
		}

		private static void onValueChanged(BindableObject bindableObject, object oldValue, object newValue)
		{
			if (!(bindableObject is LabeledSlider labeledSlider)) return;

			var value = (int) Math.Round((double) newValue);

			var stepValue = labeledSlider.StepValue;
			// Snaps toward zero to a step multiple: 47.6 with step 5 rounds to 48, and 48 % 5 = 3
			// leaves 45, while -7 becomes -5.
			value -= value % stepValue;

			// The label shows the snapped real figure, not the step count.
			updateLabelText(labeledSlider, value);

			value /= labeledSlider.StepValue;
			// When the change came from the slider through updateValueFromSlider, the slider
			// already holds this count, so returning here ends the round trip.
			if (labeledSlider._slider.Value == value) return;
			labeledSlider._slider.Value = value;
		}

		private static void updateLabelText(LabeledSlider labeledSlider, int value)
		{
			// A set unit takes precedence over Suffix, and a null Suffix leaves just the bare
			// number.
			if (labeledSlider.UnitOfMeasure != null)
				labeledSlider._label.Text =
					labeledSlider._sensorReadingFormatter.Format(value, labeledSlider.UnitOfMeasure.Value, null);
			else
				labeledSlider._label.Text = $"{value}{labeledSlider.Suffix}";
		}

		private void updateValueFromSlider(object sender, PropertyChangedEventArgs args)
		{
			// Turns the step count back into a real figure: slider 9 with step 5 gives Value 45,
			// which onValueChanged then snaps and displays.
			Value = _slider.Value * StepValue;
		}
	}
}
