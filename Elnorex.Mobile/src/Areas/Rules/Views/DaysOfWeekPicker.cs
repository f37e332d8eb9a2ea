/*
 * DaysOfWeekPicker is a form control that shows a combined day-of-week selection as one label and
 * opens a list page to edit it. Its SelectedDaysOfWeek bindable property and a shared list view
 * model are kept in step in both directions. Changes to the list's SelectedItems are folded into
 * the property, and property changes mark the matching list rows. The _removingSelectedDaysOfWeek
 * flag stops each direction from re-triggering the other while the code changes the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using Label = Xamarin.Forms.Label;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using StackLayout = Xamarin.Forms.StackLayout;
using TapGestureRecognizer = Xamarin.Forms.TapGestureRecognizer;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    class DaysOfWeekPicker : LabeledControl
    {
        /// <summary>
        /// Two-way and defaulting to Everyday, so list edits flow back to whatever the property is
        /// bound to.
        /// </summary>
        public static Xamarin.Forms.BindableProperty SelectedDaysOfWeekProperty = Xamarin.Forms.BindableProperty.Create(
            "SelectedDaysOfWeek",
            typeof(DayOfWeek),
            typeof(DaysOfWeekPicker),
            DayOfWeek.Everyday,
            Xamarin.Forms.BindingMode.TwoWay,
            propertyChanged: onSelectedDaysOfWeekChanged);

        public DayOfWeek SelectedDaysOfWeek
        {
            get { return (DayOfWeek)GetValue(SelectedDaysOfWeekProperty); }
            set { SetValue(SelectedDaysOfWeekProperty, value); }
        }

        /// <summary>
        /// Eight rows, Everyday first and then Monday through Sunday, shared with the pushed picker
        /// page.
        /// </summary>
        private readonly ListViewModel<DayOfWeekWrapper> _viewModel;

        private readonly Label _itemLabel;
        /// <summary>
        /// True while this class adds or removes SelectedItems itself, so
        /// selectedItems_CollectionChanged ignores those changes.
        /// </summary>
        private bool _removingSelectedDaysOfWeek;

        public DaysOfWeekPicker() : base(getStackLayout())
        {
            var items = new List<ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper>>
            {
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Everyday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Monday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Tuesday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Wednesday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Thursday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Friday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Saturday) },
                new ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper> { Item = new DayOfWeekWrapper(DayOfWeek.Sunday) }
            };

            _viewModel = new ListViewModel<DayOfWeekWrapper> { Items = items };
            _viewModel.SelectedItems.CollectionChanged += selectedItems_CollectionChanged;

            // This relies on the label being the first child of the StackLayout built by
            // getStackLayout. Reordering those children breaks this cast.
            _itemLabel = (Label)((StackLayout)Control).Children[0];
            // The propertyChanged callback does not run for the default value, so the label and
            // the list rows are synced from Everyday here.
            updateItemLabelText();
            updateSelectedDaysOfWeek();

            (Control as StackLayout)?.GestureRecognizers.Add(new TapGestureRecognizer { Command = new AsyncCommand(onTapGestureRecognized) });

            // The inherited recognizer gets the same command, so taps it handles also open the
            // picker.
            TapGestureRecognizer.Command = new AsyncCommand(onTapGestureRecognized);

            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == IsEnabledProperty.PropertyName)
                {
                    // The label is greyed out while the control is disabled.
                    _itemLabel.TextColor = IsEnabled ? Styles.TextColor : Styles.DarkGray;
                }
            };
        }

        private void selectedItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This skips changes made by updateSelectedDaysOfWeek and by the removal loop below,
            // which would otherwise recompute the value mid-update.
            if (_removingSelectedDaysOfWeek) return;

            var newSelectedDaysOfWeek = DayOfWeek.None;

            // NewItems is null for removals, so removing a row goes straight to recombining the
            // remaining selection.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    var wrappedItem = (ListViewModel<DayOfWeekWrapper>.View<DayOfWeekWrapper>)item;
                    if (wrappedItem.Item.DayOfWeek == DayOfWeek.Everyday)
                    {
                        newSelectedDaysOfWeek = DayOfWeek.Everyday;
                        break;
                    }
                }
            }

            // If Everyday was not just added, the selected single days are ORed together, skipping
            // the Everyday row. For example, Monday and Friday selected gives Monday|Friday.
            if (newSelectedDaysOfWeek != DayOfWeek.Everyday)
            {
                foreach (var item in _viewModel.SelectedItems)
                {
                    if (item.Item.DayOfWeek == DayOfWeek.Everyday) continue;
                    newSelectedDaysOfWeek |= item.Item.DayOfWeek;
                }

                // Deselecting every day falls back to Everyday rather than leaving None.
                if (newSelectedDaysOfWeek == DayOfWeek.None)
                {
                    newSelectedDaysOfWeek = DayOfWeek.Everyday;
                }
            }
            else
            {
                // Choosing Everyday clears all single-day rows, one at a time, with the flag set
                // so each removal is ignored.
                _removingSelectedDaysOfWeek = true;
                while (_viewModel.SelectedItems.Any(i => i.Item.DayOfWeek != DayOfWeek.Everyday))
                {
                    _viewModel.SelectedItems.Remove(_viewModel.SelectedItems.FirstOrDefault(i => i.Item.DayOfWeek != DayOfWeek.Everyday));
                }
                _removingSelectedDaysOfWeek = false;
            }
            
            // The setter fires onSelectedDaysOfWeekChanged only when the value differs. That
            // callback then deselects Everyday when a day is picked, or selects it after the None
            // fallback.
            SelectedDaysOfWeek = newSelectedDaysOfWeek;
        }

        private static StackLayout getStackLayout()
        {
            var itemLabel = new Label { FontSize = Styles.FormItemFontSize, VerticalOptions = Xamarin.Forms.LayoutOptions.Center, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand };

            var arrowLabel = new ArrowLabel { HorizontalOptions = Xamarin.Forms.LayoutOptions.End };
            // The arrow is bound to an IsReadOnly path through a negating converter, so it is
            // visible only when that value is false.
            arrowLabel.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding { Path = nameof(IsReadOnly), Converter = new BooleanNegationConverter() });

            var stackLayout = new StackLayout { Orientation = Xamarin.Forms.StackOrientation.Horizontal, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand };
            stackLayout.Children.Add(itemLabel);
            stackLayout.Children.Add(arrowLabel);

            return stackLayout;
        }

        private static void onSelectedDaysOfWeekChanged(Xamarin.Forms.BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is DaysOfWeekPicker control)) return;

            control.updateItemLabelText();
            control.updateSelectedDaysOfWeek();
        }

        private async System.Threading.Tasks.Task onTapGestureRecognized()
        {
            // Taps do nothing while the control is disabled or read-only.
            if (!IsEnabled || IsReadOnly) return;

            // The page gets the same view model, so selections made there fire
            // selectedItems_CollectionChanged directly.
            await Navigation.PushAsync(new PickerListPage<DayOfWeekWrapper, ListItemViewCell>(_viewModel, Title));
        }

        private void updateItemLabelText()
        {
            // The text is just the enum's ToString of the current value.
            _itemLabel.Text = SelectedDaysOfWeek.ToString();
        }

        private void updateSelectedDaysOfWeek()
        {
            var selectedDaysOfWeek = SelectedDaysOfWeek;

            _removingSelectedDaysOfWeek = true;
            foreach (var item in _viewModel.Items)
            {
                var itemDayOfWeek = item.Item.DayOfWeek;
                var everydaySelected = selectedDaysOfWeek == DayOfWeek.Everyday;
                var isEveryday = itemDayOfWeek == DayOfWeek.Everyday;
                // A row is selected on an exact match, or when a combined value shares its bit.
                // For Monday|Wednesday, the Monday and Wednesday rows match by bit and the
                // Everyday row matches neither. For Everyday, only the Everyday row is selected.
                var isSelected = itemDayOfWeek == selectedDaysOfWeek || !everydaySelected && !isEveryday && (itemDayOfWeek & selectedDaysOfWeek) > 0;

                item.IsSelected = isSelected;
                // Both the row view and the wrapped item carry the selection flag, and both are
                // kept equal.
                item.Item.IsSelected = isSelected;

                // The Contains checks stop duplicate adds and removals of rows that are not there.
                if (isSelected && !_viewModel.SelectedItems.Contains(item))
                {
                    _viewModel.SelectedItems.Add(item);
                }
                else if (!isSelected && _viewModel.SelectedItems.Contains(item))
                {
                    _viewModel.SelectedItems.Remove(item);
                }
            }
            _removingSelectedDaysOfWeek = false;
        }
    }
}
