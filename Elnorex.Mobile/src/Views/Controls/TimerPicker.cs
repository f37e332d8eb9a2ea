/*
 * A duration picker: shows Time as hours:minutes:seconds and takes a typed duration ("1:30:00",
 * "1:30" = 1 h 30 min, "45" = 45 min). ShowDialog asks for the duration in a prompt instead.
 * Text that is no duration puts the previous value back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    /// <summary>
    /// Time and Text follow each other one way at a time: a change of Time rewrites Text through
    /// showTime, while typed text reaches Time only when editing completes or focus leaves.
    /// </summary>
    public class TimerPicker : Entry
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(TimeSpan), typeof(TimerPicker), TimeSpan.Zero, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TimerPicker)bindable).showTime());

        public TimerPicker()
        {
            Keyboard = Keyboard.Numeric;
            FontSize = Styles.FormItemFontSize;
            HorizontalTextAlignment = TextAlignment.End;
            Completed += (sender, args) => commitText();
            // Both events can fire for one edit; the second commit parses the same text and sets
            // the same Time again.
            Unfocused += (sender, args) => commitText();
            showTime();
        }

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public async void ShowDialog()
        {
            if (IsReadOnly)
                return;

            var page = Application.Current?.MainPage;
            if (page == null)
                return;

            var text = await page.DisplayPromptAsync("Duration", "Hours:minutes:seconds", "OK", "Cancel",
                initialValue: Format(Time), keyboard: Keyboard.Text);
            // Null means the prompt was cancelled, so Time stays as it was.
            if (text == null)
                return;

            if (TryParse(text, out var time))
                Time = time;
        }

        /// <summary>
        /// Hours come from TotalHours, so whole days fold into them: 1 day and 2 hours 5 seconds
        /// shows "26:00:05".
        /// </summary>
        public static string Format(TimeSpan time)
            => $"{(int)time.TotalHours:00}:{time.Minutes:00}:{time.Seconds:00}";

        public static bool TryParse(string text, out TimeSpan time)
        {
            time = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var parts = text.Trim().Split(':');
            if (parts.Length > 3)
                return false;

            var values = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                // NumberStyles.None rejects signs, inner spaces and empty parts, so "1: 30", "-5"
                // and "1::" all fail. A number too large for int also fails.
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }

            switch (values.Length)
            {
                case 1:
                    // A lone number is minutes with no upper limit: "90" becomes 1 h 30 min.
                    time = TimeSpan.FromMinutes(values[0]);
                    return true;
                case 2:
                    // Hours have no limit, while minutes and seconds above 59 are refused rather
                    // than carried over.
                    if (values[1] > 59)
                        return false;
                    time = new TimeSpan(values[0], values[1], 0);
                    return true;
                default:
                    if (values[1] > 59 || values[2] > 59)
                        return false;
                    time = new TimeSpan(values[0], values[1], values[2]);
                    return true;
            }
        }

        private void commitText()
        {
            if (TryParse(Text, out var time))
                Time = time;

            // This rewrites the text in the canonical form ("1:30" shows "01:30:00"), or puts back
            // the previous value when parsing failed.
            showTime();
        }

        private void showTime()
        {
            Text = Format(Time);
        }
    }
}
