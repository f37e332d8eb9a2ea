// Stands in for Telerik.XamarinForms.Primitives.TabViewItem, TabViewHeader and TabViewHeaderItem: a tab (its
// header and its content), the strip that holds the headers, and a header (a templated view with a text and an
// image, which 001's TabViewHeaderItemEx styles and templates).
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class TabViewItem
    {
        public TabViewHeaderItem Header { get; set; }

        public View Content
        {
            get => Host.Content;
            set => Host.Content = value;
        }

        // Holds the content inside the tab view; the tab view shows it while this item is selected.
        internal ContentView Host { get; } = new ContentView { IsVisible = false };
    }

    public class TabViewHeader : StackLayout
    {
        public TabViewHeader()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public bool IsScrollable { get; set; }
    }

    public class TabViewHeaderItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewHeaderItem));

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(TabViewHeaderItem));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }
    }
}
