/*
 * A form row that picks the devices of a rule or recipe and shows the chosen ones by name. A tap
 * opens a list of Items where each device is checked or unchecked and its throttle, mL/gal or
 * BACnet value entered (DeviceWithThrottleViewCell). The choice is kept in the bound SelectedItems
 * collection itself (devices are added to and removed from it) and in each device's IsSelected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    class DeviceWithThrottlePicker : LabeledControl
    {
        /// <summary>
        /// Replacing Items rebuilds the list page's rows and reapplies the current choice to them;
        /// a null Items gives an empty list.
        /// </summary>
        public static BindableProperty ItemsProperty = BindableProperty.Create(
            nameof(Items), typeof(IList<DeviceWithThrottle>), typeof(DeviceWithThrottlePicker), null,
            propertyChanged: (bindable, oldValue, newValue) => ((DeviceWithThrottlePicker)bindable).updateViewModel());

        /// <summary>
        /// When the bound collection is swapped, the CollectionChanged handler moves from the old
        /// collection to the new one, so edits to a collection that was replaced no longer reach
        /// this control.
        /// </summary>
        public static BindableProperty SelectedItemsProperty = BindableProperty.Create(
            nameof(SelectedItems), typeof(ObservableCollection<DeviceWithThrottle>), typeof(DeviceWithThrottlePicker), null,
            propertyChanged: (bindable, oldValue, newValue) => ((DeviceWithThrottlePicker)bindable).onSelectedItemsChanged(
                (ObservableCollection<DeviceWithThrottle>)oldValue, (ObservableCollection<DeviceWithThrottle>)newValue));

        /// <summary>
        /// This view model is handed to the PickerListPage on each tap, so checks made there land
        /// in its SelectedItems and come back here through
        /// viewModelSelectedItems_CollectionChanged.
        /// </summary>
        private readonly ListViewModel<DeviceWithThrottle> _viewModel = new ListViewModel<DeviceWithThrottle>();
        private readonly Label _itemLabel;
        /// <summary>
        /// Breaks the loop between the two directions: updateViewModel's Clear and Add raise the
        /// view model's CollectionChanged, and the reverse handler's Add and Remove on
        /// SelectedItems raise selectedItems_CollectionChanged. Each handler returns at once while
        /// the other one runs.
        /// </summary>
        private bool _isUpdating;

        public DeviceWithThrottlePicker()
        {
            _itemLabel = new Label
            {
                FontSize = Styles.FormItemFontSize,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var arrowLabel = new ArrowLabel { HorizontalOptions = LayoutOptions.End };
            // The arrow is hidden whenever IsReadOnly is true, matching the tap handler, which
            // then opens nothing.
            arrowLabel.SetBinding(IsVisibleProperty, new Binding(nameof(IsReadOnly), source: this, converter: new BooleanNegationConverter()));

            Initialize(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { _itemLabel, arrowLabel }
            });

            TapGestureRecognizer.Command = new AsyncCommand(onTapGestureRecognized);
            _viewModel.SelectedItems.CollectionChanged += viewModelSelectedItems_CollectionChanged;

            updateItemLabelText();
        }

        public IList<DeviceWithThrottle> Items
        {
            get => (IList<DeviceWithThrottle>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public ObservableCollection<DeviceWithThrottle> SelectedItems
        {
            get => (ObservableCollection<DeviceWithThrottle>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        private async Task onTapGestureRecognized()
        {
            // A disabled or read-only picker ignores taps and does not open the list page.
            if (!IsEnabled || IsReadOnly)
                return;

            await Navigation.PushAsync(new PickerListPage<DeviceWithThrottle, DeviceWithThrottleViewCell>(_viewModel, Title));
        }

        private void onSelectedItemsChanged(ObservableCollection<DeviceWithThrottle> oldValue, ObservableCollection<DeviceWithThrottle> newValue)
        {
            if (oldValue != null)
                oldValue.CollectionChanged -= selectedItems_CollectionChanged;
            if (newValue != null)
                newValue.CollectionChanged += selectedItems_CollectionChanged;

            updateViewModel();
        }

        private void selectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => updateViewModel();

        /// <summary>
        /// Shows the bound devices and the bound choice in the list page's view model.
        /// </summary>
        private void updateViewModel()
        {
            if (_isUpdating)
                return;

            _isUpdating = true;
            try
            {
                // A null choice counts as empty, so every device is shown unchecked.
                var selected = SelectedItems ?? new ObservableCollection<DeviceWithThrottle>();
                // New row wrappers are made on every rebuild, and the previous ones are dropped
                // with the old Items list.
                var views = Items?.Select(d => new ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle> { Item = d }).ToList()
                            ?? new List<ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle>>();

                // The Clear and the Adds that follow happen while _isUpdating is set, so the
                // reverse handler does not push them back into SelectedItems.
                _viewModel.SelectedItems.Clear();
                foreach (var view in views)
                {
                    // Whether a device counts as chosen is decided by the bound collection's
                    // Contains.
                    var isSelected = selected.Contains(view.Item);
                    view.IsSelected = isSelected;
                    // The device's own IsSelected is set as well as the row's, so the model and
                    // the list agree.
                    view.Item.IsSelected = isSelected;
                    if (isSelected)
                        _viewModel.SelectedItems.Add(view);
                }

                _viewModel.Items = views;
            }
            finally
            {
                _isUpdating = false;
            }

            // The label is refreshed after the guard is released, from the bound collection, not
            // from the view model.
            updateItemLabelText();
        }

        /// <summary>
        /// Carries a device checked or unchecked in the list page into the bound choice.
        /// </summary>
        private void viewModelSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_isUpdating)
                return;

            _isUpdating = true;
            try
            {
                // Each newly checked row marks its device selected and adds it to the bound choice
                // only if it is not already there, so a device never appears twice.
                foreach (var view in e.NewItems?.OfType<ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle>>()
                                     ?? Enumerable.Empty<ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle>>())
                {
                    view.Item.IsSelected = true;
                    // With no bound collection, the device is still marked selected, but nothing
                    // is stored.
                    if (SelectedItems != null && !SelectedItems.Contains(view.Item))
                        SelectedItems.Add(view.Item);
                }

                // Unchecked rows clear their device's flag and remove it from the bound choice. A
                // Reset event carries no OldItems, so it unchecks nothing here.
                foreach (var view in e.OldItems?.OfType<ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle>>()
                                     ?? Enumerable.Empty<ListViewModel<DeviceWithThrottle>.View<DeviceWithThrottle>>())
                {
                    view.Item.IsSelected = false;
                    SelectedItems?.Remove(view.Item);
                }
            }
            finally
            {
                _isUpdating = false;
            }

            updateItemLabelText();
        }

        private void updateItemLabelText()
        {
            // Chosen devices are joined with ", " using their ToString text; a null or empty
            // choice shows "(No Selection)".
            _itemLabel.Text = SelectedItems?.Any() == true
                ? string.Join(", ", SelectedItems)
                : "(No Selection)";
        }
    }
}
