/*
 * Shows the chosen items of a list as comma-joined label text and, on tap, pushes a multi-select
 * page that works on a list view model this control owns. Items are wrapped as view entries on
 * that model. SelectedItems is mirrored into the model's selected collection, and each entry's
 * IsSelected flag is set to match. Additions and removals the page makes to that collection are
 * copied back into the bound SelectedItems list and the label. Either property may be set first,
 * because a change to Items reapplies the current selection.
 */
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    internal class LabeledListMultiPicker<T> : LabeledControl where T : class
    {
        public static BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items),
            typeof(IList<T>),
            typeof(LabeledListMultiPicker<T>),
            null,
            BindingMode.OneWay,
            null,
            onItemsChanged);

        public static BindableProperty SelectedItemsProperty = BindableProperty.Create(
            nameof(SelectedItems),
            typeof(IList<T>),
            typeof(LabeledListMultiPicker<T>),
            null,
            BindingMode.OneWay,
            null,
            onSelectedItemsChanged);

        /// <summary>
        /// Handed to every pushed page, so the page edits these same view entries and selected
        /// collection.
        /// </summary>
        private readonly ListViewModel<T> _viewModel;
        private readonly Label _itemLabel;

        public IList<T> Items
        {
            get { return (IList<T>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public IList<T> SelectedItems
        {
            get { return (IList<T>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public LabeledListMultiPicker()
            : base(getItemLabel())
        {
            _itemLabel = (Label)Control;

            _viewModel = new ListViewModel<T>();

            // SelectedItems defaults to null here, so the label starts as "(No Selection)".
            updateItemLabelText();

            TapGestureRecognizer.Command = new AsyncCommand(onTapGestureRecognized);

            PropertyChanged += onPropertyChanged;
        }

        private static Label getItemLabel()
            => new Label {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Styles.FormItemFontSize
            };

        private static void onItemsChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledListMultiPicker<T> listPicker))
                return;
            // Entries are rebuilt from scratch, so earlier IsSelected flags are lost and the
            // selection is applied again below; a null list leaves the model's Items null.
            listPicker._viewModel.Items = ((IList<T>)newValue)?.Select(i => new ListViewModel<T>.View<T> { Item = i })
                .ToArray();

            if (listPicker.SelectedItems != null)
                updateViewModelSelectedItems(listPicker.SelectedItems, listPicker);
        }

        private void onPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsEnabled):
                    _itemLabel.TextColor = IsEnabled ? Styles.TextColor : Styles.DarkGray;
                    break;
                case nameof(IsReadOnly):
                    // There is no way to disable tap event in the view, thus set command to null if it is readonly
                    TapGestureRecognizer.Command = IsReadOnly
                        ? null
                        : new AsyncCommand(onTapGestureRecognized);
                    break;
            }
        }

        private static void onSelectedItemsChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledListMultiPicker<T> listPicker))
                return;
            var selectedItems = (IList<T>)newValue;
            if (selectedItems != null)
                updateViewModelSelectedItems(selectedItems, listPicker);

            // Runs even for null, so clearing SelectedItems shows "(No Selection)" while the model
            // keeps its last selection.
            listPicker.updateItemLabelText();
        }

        private async Task onTapGestureRecognized()
        {
            // Disabled blocks the tap here, while read-only removes the command instead.
            if (!IsEnabled)
                return;
            await Navigation.PushAsync(new MultiSelectListPage<T>(_viewModel));
        }

        /// <summary>
        /// Uses each item's ToString; items "A" and "B" give "A, B".
        /// </summary>
        private void updateItemLabelText()
            => _itemLabel.Text = SelectedItems?.Any() == true
                ? string.Join(", ", SelectedItems)
                : "(No Selection)";

        private static void updateViewModelSelectedItems(ICollection<T> newValue, LabeledListMultiPicker<T> listPicker)
        {
            // Null when Items is not set yet, and then nothing is marked; onItemsChanged repeats
            // this once Items arrives.
            var viewModelSelectedItems = listPicker._viewModel.Items?
                .Where(v => newValue.Contains(v.Item))
                .ToArray();

            if (viewModelSelectedItems == null)
                return;

            // Indicate that Items is selected, so it checked
            foreach (var itemView in listPicker._viewModel.Items)
                itemView.IsSelected = newValue.Contains(itemView.Item);

            var viewModelSelectedItemsCollection = listPicker._viewModel.SelectedItems;
            // Unhooks the old collection so edits to it no longer reach SelectedItems.
            if (viewModelSelectedItemsCollection != null)
                viewModelSelectedItemsCollection.CollectionChanged -= listPicker.viewModelSelectedItems_CollectionChanged;

            var selectedItems = new ObservableCollection<ListViewModel<T>.View<T>>(viewModelSelectedItems);
            // Subscribed after the collection is filled, so the starting entries are not added to
            // SelectedItems a second time.
            selectedItems.CollectionChanged += listPicker.viewModelSelectedItems_CollectionChanged;
            listPicker._viewModel.SelectedItems = selectedItems;
        }

        /// <summary>
        /// Changes the bound list in place without calling SetValue, so onSelectedItemsChanged does
        /// not fire and the label must be refreshed here. Reset, Replace and Move change nothing
        /// but the label.
        /// </summary>
        private void viewModelSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var addedItem in e.NewItems)
                    if (addedItem is ListViewModel<T>.View<T> view)
                        SelectedItems?.Add(view.Item);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var removedItem in e.OldItems)
                    if (removedItem is ListViewModel<T>.View<T> view)
                        SelectedItems?.Remove(view.Item);
            }

            _itemLabel.Text = SelectedItems?.Any() == true
                ? string.Join(", ", SelectedItems)
                : "(No Selection)";
        }
    }
}
