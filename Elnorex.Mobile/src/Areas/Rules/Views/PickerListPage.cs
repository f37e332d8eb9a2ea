/*
 * Builds a list page with toggling enabled over a ListViewModel. Items are rendered with the given
 * template type, and each tap is mirrored into the view model's SelectedItems collection.
 */
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    internal class PickerListPage<TViewModel, TDataTemplate> : ContentPage
    {
        public PickerListPage(ListViewModel<TViewModel> viewModel, string title)
        {
            Title = title;
            Style = Styles.ContentPageStyle;
            BindingContext = viewModel;

            var listView = new NoSeparatorsListView
            {
                EnableToggle = true,
                ItemTemplate = new DataTemplate(typeof(TDataTemplate))
            };

            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(viewModel.Items));
            listView.ItemTapped += (sender, args) =>
            {
                // Taps on items that are not the view model's View wrappers are ignored.
                if (!(args.Item is ListViewModel<TViewModel>.View<TViewModel> view))
                {
                    return;
                }

                // IsSelected is read as the item's state after the tap, so selected views are
                // added and deselected ones are removed.
                if (view.IsSelected)
                {
                    viewModel.SelectedItems.Add(view);
                }
                else
                {
                    viewModel.SelectedItems.Remove(view);
                }
            };

            Content = listView;
        }
    }
}
