/*
 * A list without row separators. With EnableAutoDeselect (the default) a tapped row does not stay
 * selected, so tapping it again selects it again; with EnableToggle a tap flips the row's
 * IsSelected (multi-select lists).
 */
using Elnorex.Mobile.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class NoSeparatorsListView : ListView
    {
        public NoSeparatorsListView()
        {
            SeparatorVisibility = SeparatorVisibility.None;
            BackgroundColor = Color.Transparent;
            ItemTapped += onItemTapped;
        }

        public bool EnableAutoDeselect { get; set; } = true;

        public bool EnableToggle { get; set; }

        public void ClearSelection()
        {
            SelectedItem = null;
        }

        private void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (EnableToggle && e.Item is SelectableView selectableView)
                selectableView.IsSelected = !selectableView.IsSelected;

            if (EnableAutoDeselect)
                ClearSelection();
        }
    }
}
