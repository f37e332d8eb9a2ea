/*
 * One dot per item of ItemsSource; the dot of SelectedItem is solid, the others faded. Tapping a
 * dot selects its item (SelectedItem is two-way).
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    /// <summary>
    /// Each dot is one BoxView child holding its item as BindingContext, and updateDots compares
    /// that item with SelectedItem. Dots are never edited in place: any change to the source or its
    /// contents clears Children and builds every dot again. DotSize and DotColor are plain
    /// properties, so changing them only shows at the next rebuild.
    /// </summary>
    public class PagerIndicatorDots : StackLayout
    {
        public const double UnselectedOpacity = 0.3;

        /// <summary>
        /// The callback receives both the old and the new value so that the collection-changed
        /// handler can be moved from one source to the other.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(PagerIndicatorDots), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).onItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).updateDots());

        public PagerIndicatorDots()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            Spacing = 6;
        }

        public double DotSize { get; set; } = 5;

        public Color DotColor { get; set; } = Color.Gray;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private void onItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Unhooking the old collection stops a replaced source from rebuilding these dots when
            // it changes later.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= itemsSource_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += itemsSource_CollectionChanged;

            createDots();
        }

        private void itemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => createDots();

        private void createDots()
        {
            Children.Clear();

            // A null ItemsSource gives no dots.
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var dot = new BoxView
                {
                    WidthRequest = DotSize,
                    HeightRequest = DotSize,
                    CornerRadius = DotSize / 2,
                    Color = DotColor,
                    VerticalOptions = LayoutOptions.Center,
                    BindingContext = item
                };
                // The command captures this pass's item. Setting SelectedItem runs updateDots
                // through the property's callback, which fades the other dots.
                dot.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedItem = item) });
                Children.Add(dot);
            }

            updateDots();
        }

        private void updateDots()
        {
            var selected = SelectedItem;
            var index = 0;
            foreach (var dot in Children)
            {
                // With nothing selected, the first dot is solid: three items and a null
                // SelectedItem give opacities 1, 0.3 and 0.3. A selected item that is not in the
                // source fades every dot. An item listed twice lights both of its dots.
                var isSelected = selected != null ? Equals(dot.BindingContext, selected) : index == 0;
                dot.Opacity = isSelected ? 1 : UnselectedOpacity;
                index++;
            }
        }
    }
}
