/*
 * A one-line entry whose keyboard ends with Done. HasBorder and HelpersDisabled are read by the
 * platform renderers (draw the native border; turn off spell checking and text prediction).
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class DoneEntry : Entry
    {
        public static readonly BindableProperty HasBorderProperty = BindableProperty.Create(
            nameof(HasBorder), typeof(bool), typeof(DoneEntry), true);

        public static readonly BindableProperty HelpersDisabledProperty = BindableProperty.Create(
            nameof(HelpersDisabled), typeof(bool), typeof(DoneEntry), false,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var entry = (DoneEntry)bindable;
                var disabled = (bool)newValue;
                entry.IsSpellCheckEnabled = !disabled;
                entry.IsTextPredictionEnabled = !disabled;
            });

        public DoneEntry()
        {
            ReturnType = ReturnType.Done;
            Style = Styles.DoneEntryStyle;
        }

        public bool HasBorder
        {
            get => (bool)GetValue(HasBorderProperty);
            set => SetValue(HasBorderProperty, value);
        }

        public bool HelpersDisabled
        {
            get => (bool)GetValue(HelpersDisabledProperty);
            set => SetValue(HelpersDisabledProperty, value);
        }
    }
}
