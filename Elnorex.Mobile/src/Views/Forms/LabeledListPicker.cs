/*
 * A list picker that takes its look from the app-wide "LabeledListPickerStyle" resource and adds a
 * bindable title width that defaults to 100.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    internal class LabeledListPicker<T> : ListPicker<T> where T : class
    {
        public static BindableProperty TitleWidthRequestProperty = BindableProperty.Create(
            nameof(TitleWidthRequest),
            typeof(int),
            typeof(LabeledListPicker<T>),
            100);

        public int TitleWidthRequest
        {
            get { return (int)GetValue(TitleWidthRequestProperty); }
            set { SetValue(TitleWidthRequestProperty, value); }
        }

        public LabeledListPicker()
        {
            // The key must already exist in the application resources when the control is built,
            // or the lookup throws.
            Style = (Style)Application.Current.Resources["LabeledListPickerStyle"];
        }
    }
}
