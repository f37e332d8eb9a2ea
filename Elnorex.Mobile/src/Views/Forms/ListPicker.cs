/*
 * A form row that picks one item of a list: Items fill the picker, and SelectedItem and
 * SelectedIndex (both two-way) follow the choice. The row's look (its title and the picker) comes
 * from the application's LabeledListPickerStyle, whose control template shows Title beside the
 * picker. IsReadOnly stops the picker from opening.
 */
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    /// <summary>
    /// T is limited to reference types so that null can stand for "nothing selected" in
    /// SelectedItem and in the picker's item lookups.
    /// </summary>
    internal class ListPicker<T> : ContentView where T : class
    {
        public static BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(ListPicker<T>), null);

        public static BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items), typeof(IList<T>), typeof(ListPicker<T>), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListPicker<T>)bindable).onItemsChanged());

        public static BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(T), typeof(ListPicker<T>), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ListPicker<T>)bindable).onSelectedItemChanged());

        /// <summary>
        /// Defaults to -1, the picker's value for no selection; every handler below falls back to
        /// -1 when an index cannot be matched to Items.
        /// </summary>
        public static BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(ListPicker<T>), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ListPicker<T>)bindable).onSelectedIndexChanged());

        /// <summary>
        /// Setting InputTransparent keeps taps from reaching the picker, so it cannot open, while
        /// the chosen value stays visible.
        /// </summary>
        public static BindableProperty IsReadOnlyProperty = BindableProperty.Create(
            nameof(IsReadOnly), typeof(bool), typeof(ListPicker<T>), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ListPicker<T>)bindable)._picker.InputTransparent = (bool)newValue);

        private readonly Picker _picker;
        /// <summary>
        /// Set while one of the sync handlers runs. Each handler writes to the other properties and
        /// to the picker, which raises further change callbacks; those return at once instead of
        /// syncing the same change again.
        /// </summary>
        private bool _isUpdating;

        public ListPicker()
        {
            _picker = new Picker
            {
                FontSize = Styles.FormItemFontSize,
                TextColor = Styles.TextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // The picker's title follows this view's Title through a binding whose source is the
            // view itself, not the BindingContext.
            _picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
            // A choice made by the user flows back into SelectedIndex and SelectedItem through
            // this handler.
            _picker.SelectedIndexChanged += (sender, args) => onPickerSelectedIndexChanged();

            Content = _picker;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public IList<T> Items
        {
            get => (IList<T>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public T SelectedItem
        {
            get => (T)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private void onItemsChanged()
        {
            update(() =>
            {
                // Items must also implement the non-generic IList, as List<T> and arrays do,
                // because of this cast.
                _picker.ItemsSource = (IList)Items;
                // The selected item is looked up again in the new list. Example: with Items [a, b,
                // c] and SelectedItem b, index is 1. When no item is selected, the current
                // SelectedIndex is kept.
                var index = SelectedItem != null && Items != null ? Items.IndexOf(SelectedItem) : SelectedIndex;
                // An index past the end clears the picker. Example: SelectedIndex 5 with three
                // items gives -1. Only the picker changes here; its change event arrives while
                // _isUpdating is set, so SelectedItem and SelectedIndex keep their values.
                _picker.SelectedIndex = Items != null && index < Items.Count ? index : -1;
            });
        }

        private void onSelectedItemChanged()
        {
            update(() =>
            {
                // An item missing from Items gives IndexOf -1, which clears both the picker and
                // SelectedIndex.
                var index = SelectedItem != null && Items != null ? Items.IndexOf(SelectedItem) : -1;
                _picker.SelectedIndex = index;
                // This assignment raises onSelectedIndexChanged, which returns at the guard.
                SelectedIndex = index;
            });
        }

        private void onSelectedIndexChanged()
        {
            update(() =>
            {
                // Example: SelectedIndex 2 with two items is out of range and becomes -1, so
                // SelectedItem is set to null.
                var index = Items != null && SelectedIndex < Items.Count ? SelectedIndex : -1;
                _picker.SelectedIndex = index;
                SelectedItem = index >= 0 ? Items[index] : null;
            });
        }

        private void onPickerSelectedIndexChanged()
        {
            update(() =>
            {
                SelectedIndex = _picker.SelectedIndex;
                // The bounds check keeps Items from being indexed while it is null or shorter than
                // the picker's list.
                SelectedItem = _picker.SelectedIndex >= 0 && Items != null && _picker.SelectedIndex < Items.Count
                    ? Items[_picker.SelectedIndex]
                    : null;
            });
        }

        /// <summary>
        /// The flag is cleared in finally, so an exception thrown by action does not leave later
        /// syncs blocked.
        /// </summary>
        private void update(System.Action action)
        {
            if (_isUpdating)
                return;

            _isUpdating = true;
            try
            {
                action();
            }
            finally
            {
                _isUpdating = false;
            }
        }
    }
}
