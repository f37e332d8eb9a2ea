/*
 * Wraps a duration picker in a labelled form row and keeps the row's bindable Time and the
 * picker's Time in step in both directions. What a tap does depends on state and platform: nothing
 * when read-only, a dialog on Android, and focus elsewhere. The choice is made at construction and
 * again on every IsReadOnly change, and each time the read-only state is also copied to the
 * picker.
 */
using System;
using Xamarin.Forms;
using Elnorex.Mobile.Views.Controls;

namespace Elnorex.Mobile.Views.Forms
{
    class LabeledTimerPicker : LabeledControl
    {
        public static BindableProperty TimeProperty = BindableProperty.Create("Time", typeof(TimeSpan), typeof(LabeledTimerPicker), new TimeSpan(), BindingMode.TwoWay, null, onTimeChanged);
        private readonly TimerPicker _timerPicker;

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public LabeledTimerPicker() : base(new TimerPicker {VerticalOptions = LayoutOptions.Center})
        {
            _timerPicker = (TimerPicker) Control;

            _timerPicker.PropertyChanged += (sender, args) =>
                                            {
                                                if (args.PropertyName == "Time")
                                                    Time = _timerPicker.Time;
                                            };

            // This must run once here, because the handler below only fires on later IsReadOnly
            // changes.
            setTapGestureRecognizerCommand();

            PropertyChanged += (sender, args) =>
                               {
                                   if (args.PropertyName == "IsReadOnly")
                                   {
                                       setTapGestureRecognizerCommand();
                                   }
                               };
        }

        /// <summary>
        /// For example, when the row is not read-only on Android, a tap calls ShowDialog; when it
        /// is read-only, the command is null on every platform.
        /// </summary>
        private void setTapGestureRecognizerCommand()
        {
            if (IsReadOnly)
            {
                TapGestureRecognizer.Command = null;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                TapGestureRecognizer.Command = new Command(_ => _timerPicker.ShowDialog());
            }
            else
            {
                TapGestureRecognizer.Command = new Command(_ => _timerPicker.Focus());
            }

            _timerPicker.IsReadOnly = IsReadOnly;
        }

        private static void onTimeChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var labeledPicker = bindableObject as LabeledTimerPicker;
            if (labeledPicker == null)
                return;

            labeledPicker._timerPicker.Time = (TimeSpan)(newValue ?? default(TimeSpan));
            // A null value shows zero time in DarkGray; any other value shows it in the normal
            // text color.
            labeledPicker._timerPicker.TextColor = newValue == null ? Styles.DarkGray : Styles.TextColor;
        }

    }
}
