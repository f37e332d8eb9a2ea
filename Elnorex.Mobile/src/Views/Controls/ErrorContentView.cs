/*
 * A validation message under a form field: shown in red while Error holds text, hidden otherwise.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class ErrorContentView : ContentView
    {
        public static readonly BindableProperty ErrorProperty = BindableProperty.Create(
            nameof(Error), typeof(string), typeof(ErrorContentView), null, propertyChanged: onErrorChanged);

        private readonly Label _label;

        public ErrorContentView()
        {
            _label = new Label
            {
                TextColor = Color.DarkRed,
                FontSize = Styles.FormItemFontSmallSize
            };
            // Padding keeps the message in line with the form field above it.
            Padding = Styles.ThinHorizontalPaddingThickness;
            Content = _label;
            // Hidden from the start, because the callback does not run for the default null, so
            // nothing else would hide it.
            IsVisible = false;
        }

        public string Error
        {
            get => (string)GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        private static void onErrorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ErrorContentView view))
                return;

            view._label.Text = (string)newValue;
            // Text made only of whitespace counts as no error: the label still gets it, but the
            // view stays hidden.
            view.IsVisible = !string.IsNullOrWhiteSpace((string)newValue);
        }
    }
}
