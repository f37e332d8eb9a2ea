/*
 * Wraps a time picker in a labelled form row and keeps the row's bindable Time and the inner
 * picker's Time in step in both directions. Picker edits flow out through the picker's
 * PropertyChanged handler, and values set on the row flow in through onTimeChanged. IncludeSeconds
 * is only pushed to the picker and never read back. Tapping the row focuses the picker unless the
 * row is read-only, and the read-only state is copied to the picker whenever it changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Views.Controls;

namespace Elnorex.Mobile.Views.Forms
{
    class LabeledTimePicker : LabeledControl
    {
        /// <summary>
        /// Defaults to TwoWay, so a page binding gets picker edits back without declaring a mode.
        /// </summary>
        public static BindableProperty TimeProperty = BindableProperty.Create("Time", typeof(TimeSpan), typeof(LabeledTimePicker), new TimeSpan(), BindingMode.TwoWay, null, onTimeChanged);
        private readonly ExtendedTimePicker _timePicker;

        public TimeSpan Time
        {
            get => (TimeSpan) GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        /// <summary>
        /// Defaults to false, and changes only ever go from this row to the picker.
        /// </summary>
        public static BindableProperty IncludeSecondsProperty = BindableProperty.Create("IncludeSeconds", typeof(bool), typeof(LabeledTimePicker), false, BindingMode.OneWay, null, onIncludeSecondsChanged);

        public bool IncludeSeconds
        {
            get => (bool) GetValue(IncludeSecondsProperty);
            set => SetValue(IncludeSecondsProperty, value);
        }

        public LabeledTimePicker() : base(new ExtendedTimePicker {VerticalOptions = LayoutOptions.Center, FontSize = Styles.FormItemFontSize})
        {
            // The cast assumes Control holds the ExtendedTimePicker passed to the base
            // constructor.
            _timePicker = (ExtendedTimePicker) Control;
            _timePicker.HorizontalOptions = LayoutOptions.FillAndExpand;

            _timePicker.PropertyChanged += (sender, args) =>
                                           {
                                               // Setting Time here runs onTimeChanged, which writes
                                               // the same value back to the picker; since the value
                                               // is unchanged, the exchange stops there.
                                               if (args.PropertyName == "Time")
                                                   Time = _timePicker.Time;
                                           };

            // This is set once at construction, because onPropertyChanged only reacts to later
            // IsReadOnly changes.
            TapGestureRecognizer.Command = new Command(_ => _timePicker.Focus());

            PropertyChanged += onPropertyChanged;
        }

        private void onPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsReadOnly")
                return;

            // Clearing the command makes taps on the row do nothing, and the picker itself is also
            // made read-only.
            TapGestureRecognizer.Command = IsReadOnly ? null : new Command(_ => _timePicker.Focus());
            _timePicker.IsReadOnly = IsReadOnly;
        }

        private static void onTimeChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var labeledPicker = bindableObject as LabeledTimePicker;
            if (labeledPicker == null)
                return;

            // A null value falls back to TimeSpan.Zero.
            labeledPicker._timePicker.Time = (TimeSpan)(newValue ?? default(TimeSpan));
        }

        private static void onIncludeSecondsChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var labeledPicker = bindableObject as LabeledTimePicker;
            if (labeledPicker == null)
                return;

            labeledPicker._timePicker.IncludeSeconds = (bool)newValue;
        }
    }
}
