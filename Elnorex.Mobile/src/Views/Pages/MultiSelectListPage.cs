/*
 * A page listing the items of a multi-picker; a tap checks or unchecks an item and adds it to or
 * removes it from the view model's selected items.
 */
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Pages
{
    internal class MultiSelectListPage<T> : ContentPage
    {
        public MultiSelectListPage(ListViewModel<T> viewModel)
        {
            Style = Styles.ContentPageStyle;
            BindingContext = viewModel;

            var listView = new NoSeparatorsListView
            {
                EnableToggle = true,
                ItemTemplate = new DataTemplate(typeof(ListItemViewCell))
            };
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(viewModel.Items));
            listView.ItemTapped += (sender, args) =>
            {
                if (!(args.Item is ListViewModel<T>.View<T> view))
                    return;

                if (view.IsSelected)
                {
                    if (!viewModel.SelectedItems.Contains(view))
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
