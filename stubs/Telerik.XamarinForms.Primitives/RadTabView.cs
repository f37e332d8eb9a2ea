// Stands in for Telerik.XamarinForms.Primitives.RadTabView and TabViewHeaderPosition: a view that keeps its tab
// items, lays out a header strip (their headers) above or below their contents, selects the first item it is
// given and shows the selected item's content. Every content stays in the view (hidden while not selected).
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadTabView : ContentView
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadTabView),
            propertyChanged: (bindable, oldValue, newValue) => ((RadTabView)bindable).showSelected());

        readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        readonly Grid _contents = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        TabViewHeaderPosition _headerPosition;

        public RadTabView()
        {
            Items.CollectionChanged += items_CollectionChanged;
            arrange();
            Content = _layout;
        }

        public ObservableCollection<TabViewItem> Items { get; } = new ObservableCollection<TabViewItem>();

        public TabViewHeader Header { get; } = new TabViewHeader();

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public TabViewHeaderPosition HeaderPosition
        {
            get => _headerPosition;
            set
            {
                _headerPosition = value;
                arrange();
            }
        }

        public bool IsContentPreserved { get; set; }

        /// <summary>
        /// No swipe reaches this stub, so IsContentSwipingEnabled and
        /// IsContentSwipingAnimationEnabled are only stored. Telerik's tab view lets a swipe on the
        /// content change the selected tab while the first of them is true.
        /// </summary>
        public bool IsContentSwipingEnabled { get; set; }

        public bool IsContentSwipingAnimationEnabled { get; set; }

        void arrange()
        {
            _layout.Children.Clear();
            _layout.Children.Add(_headerPosition == TabViewHeaderPosition.Top ? Header : (View)_contents);
            _layout.Children.Add(_headerPosition == TabViewHeaderPosition.Top ? (View)_contents : Header);
        }

        void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Header.Children.Clear();
            _contents.Children.Clear();
            foreach (var item in Items)
            {
                if (item.Header != null)
                {
                    Header.Children.Add(item.Header);
                }
                _contents.Children.Add(item.Host);
            }

            if (!(SelectedItem is TabViewItem selected && Items.Contains(selected)))
            {
                SelectedItem = Items.Count > 0 ? Items[0] : null;
            }
        }

        void showSelected()
        {
            foreach (var item in Items)
            {
                item.Host.IsVisible = item == SelectedItem;
            }
        }
    }

    public enum TabViewHeaderPosition
    {
        Top,
        Bottom
    }
}
