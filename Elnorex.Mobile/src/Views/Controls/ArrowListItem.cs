/*
 * A list row with a text and the chevron of a row that opens another page.
 */
using Elnorex.Mobile.Views.Forms;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class ArrowListItem : ContentView
    {
        /// <summary>
        /// The callback copies each new value into the label, so Text and the label always agree;
        /// the label holds no binding of its own.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(ArrowListItem), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ArrowListItem)bindable)._label.Text = (string)newValue);

        private readonly Label _label;

        public ArrowListItem()
        {
            // StartAndExpand lets the label take the free width, which pushes the chevron to the
            // right edge of the row.
            _label = new Label
            {
                FontSize = Styles.SmallLabelFontSize,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // The label comes first, so the chevron stays after the text.
            Content = new ListItemStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _label, new ArrowLabel { VerticalOptions = LayoutOptions.Center } }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
