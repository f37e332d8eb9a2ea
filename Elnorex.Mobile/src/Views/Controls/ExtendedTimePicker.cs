/*
 * A time-of-day picker that can be made read-only (it then takes no input) and can show seconds.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class ExtendedTimePicker : TimePicker
    {
        /// <summary>
        /// InputTransparent lets touches pass through, so the picker cannot be opened; Time can
        /// still be set from code or a binding.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            nameof(IsReadOnly), typeof(bool), typeof(ExtendedTimePicker), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedTimePicker)bindable).InputTransparent = (bool)newValue);

        public static readonly BindableProperty IncludeSecondsProperty = BindableProperty.Create(
            nameof(IncludeSeconds), typeof(bool), typeof(ExtendedTimePicker), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedTimePicker)bindable).updateFormat());

        public ExtendedTimePicker()
        {
            // Set here because the default false for IncludeSeconds never fires its callback, so
            // the picker would otherwise start with the default format.
            updateFormat();
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool IncludeSeconds
        {
            get => (bool)GetValue(IncludeSecondsProperty);
            set => SetValue(IncludeSecondsProperty, value);
        }

        private void updateFormat()
        {
            // Overwrites Format whenever IncludeSeconds changes, so a Format set earlier, for
            // example in XAML, is lost.
            Format = IncludeSeconds ? Styles.LongTimePattern : Styles.ShortTimePattern;
        }
    }
}
