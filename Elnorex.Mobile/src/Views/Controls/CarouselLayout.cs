/*
 * Shows one item of ItemsSource at a time, each made once from ItemTemplate; a swipe to the left
 * moves to the next item and a swipe to the right back to the previous one. SelectedItem (two-way)
 * is the item shown; without one the first item is shown. IndicatorStyle tells which position
 * indicator the page shows with it (dots: PagerIndicatorDots bound to the same items).
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class CarouselLayout : ContentView
    {
        /// <summary>
        /// Only stored here; the layout itself reads no value of it.
        /// </summary>
        public enum IndicatorStyleEnum
        {
            None,
            Dots,
            Tabs
        }

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselLayout), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).onItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        /// <summary>
        /// Two-way, so the selection that MoveBy sets after a swipe flows back to the bound view
        /// model, and a change from the view model shows the new item.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(CarouselLayout), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselLayout)bindable).showSelectedItem());

        /// <summary>
        /// Every item view goes into this one grid cell, stacked; only the shown one is visible.
        /// </summary>
        private readonly Grid _grid = new Grid();
        /// <summary>
        /// Keyed by the item itself, so equal items share one view and a view is built once per
        /// distinct item.
        /// </summary>
        private readonly Dictionary<object, View> _views = new Dictionary<object, View>();

        public CarouselLayout()
        {
            Content = _grid;

            // A swipe to the left moves to the next item.
            var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeft.Swiped += (sender, args) => MoveBy(1);
            var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRight.Swiped += (sender, args) => MoveBy(-1);
            GestureRecognizers.Add(swipeLeft);
            GestureRecognizers.Add(swipeRight);
        }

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

        public DataTemplate ItemTemplate { get; set; }

        public IndicatorStyleEnum IndicatorStyle { get; set; }

        /// <summary>
        /// Moves the selection by the given number of items, stopping at the first and last item.
        /// </summary>
        public void MoveBy(int offset)
        {
            // Read again on every call, so the bounds follow the current contents of ItemsSource.
            var items = getItems();
            if (items.Count == 0)
                return;

            // When nothing is selected or the selection is not in the list, the first item, which
            // is the one shown, counts as the start.
            var index = items.IndexOf(SelectedItem);
            if (index < 0)
                index = 0;

            // With 3 items and index 2, an offset of 1 gives 3, which is not less than 3, so the
            // selection stays; from index 0 an offset of -1 gives -1 and also stays.
            var newIndex = index + offset;
            if (newIndex < 0 || newIndex >= items.Count)
                return;

            SelectedItem = items[newIndex];
        }

        /// <summary>
        /// A fresh list on each call; a null ItemsSource reads as no items.
        /// </summary>
        private List<object> getItems() => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        private void onItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Unsubscribing the old collection stops its later changes from rebuilding this
            // layout.
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= itemsSource_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += itemsSource_CollectionChanged;

            rebuild();
        }

        private void itemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => rebuild();

        private void rebuild()
        {
            var items = getItems();

            // Copied with ToList first, because removing from _views while enumerating its keys
            // would throw.
            foreach (var removed in _views.Keys.Where(k => !items.Contains(k)).ToList())
            {
                _grid.Children.Remove(_views[removed]);
                _views.Remove(removed);
            }

            // Null items are skipped, since a Dictionary key cannot be null; they get no view.
            foreach (var item in items.Where(i => i != null && !_views.ContainsKey(i)))
            {
                // Without a template, or if it yields no View, the item's text is shown in a plain
                // label.
                var view = (ItemTemplate?.CreateContent() as View) ?? new Label { Text = item.ToString() };
                // Each view is bound to its own item, so the template's bindings read that item.
                view.BindingContext = item;
                _views[item] = view;
                _grid.Children.Add(view);
            }

            // Called after every rebuild, so new views are hidden or shown at once.
            showSelectedItem();
        }

        private void showSelectedItem()
        {
            var items = getItems();
            // Falls back to the first item without writing it to SelectedItem, so the bound value
            // can stay null while the first item shows.
            var shown = SelectedItem != null && items.Contains(SelectedItem) ? SelectedItem : items.FirstOrDefault();

            // When the list is empty, shown is null and every view is hidden.
            foreach (var pair in _views)
                pair.Value.IsVisible = Equals(pair.Key, shown);
        }
    }
}
