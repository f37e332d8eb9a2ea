/*
 * Base of the detail pages that edit one thing. Once the page sets Status to Ready, it shows its
 * toolbar: Save (text SaveToolbarItemText, command SaveCommand), Duplicate (DuplicateCommand) and
 * Delete (DeleteConfirmedCommand), each bound to the page's view model and each only when included.
 * The view models ask the user to confirm a delete or duplicate inside those commands. The page
 * passes its view model's changes to OnChanged: while the view model saves or processes, the
 * toolbar items are disabled and the page shows itself busy.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Pages
{
    public enum SaveDeletePageStatus
    {
        Loading,
        Ready
    }

    public class SaveDeletePage : ContentPage
    {
        private SaveDeletePageStatus _status = SaveDeletePageStatus.Loading;
        private ToolbarItem _saveToolbarItem;
        private ToolbarItem _duplicateToolbarItem;
        private ToolbarItem _deleteToolbarItem;

        public SaveDeletePage()
        {
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        public bool IncludeSaveToolbarItem { get; set; } = true;

        public bool IncludeDeleteToolbarItem { get; set; } = true;

        public bool IncludeDuplicateToolbarItem { get; set; }

        public SaveDeletePageStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                updateToolbarItems();
            }
        }

        protected void OnChanged(string propertyName, bool isSaving)
        {
            OnChanged(propertyName, isSaving, false);
        }

        protected void OnChanged(string propertyName, bool isSaving, bool isProcessing)
        {
            var isBusy = isSaving || isProcessing;

            IsBusy = isBusy;

            foreach (var toolbarItem in new[] { _saveToolbarItem, _duplicateToolbarItem, _deleteToolbarItem })
            {
                if (toolbarItem != null)
                    toolbarItem.IsEnabled = !isBusy;
            }
        }

        private void updateToolbarItems()
        {
            removeToolbarItems();

            if (_status != SaveDeletePageStatus.Ready)
                return;

            if (IncludeSaveToolbarItem)
            {
                _saveToolbarItem = new ToolbarItem { Order = ToolbarItemOrder.Primary, Priority = 0 };
                _saveToolbarItem.SetBinding(MenuItem.TextProperty, new Binding("SaveToolbarItemText") { FallbackValue = "Save", TargetNullValue = "Save" });
                _saveToolbarItem.SetBinding(MenuItem.CommandProperty, "SaveCommand");
                ToolbarItems.Add(_saveToolbarItem);
            }

            if (IncludeDuplicateToolbarItem)
            {
                _duplicateToolbarItem = new ToolbarItem { Text = "Duplicate", Order = ToolbarItemOrder.Secondary, Priority = 1 };
                _duplicateToolbarItem.SetBinding(MenuItem.CommandProperty, "DuplicateCommand");
                ToolbarItems.Add(_duplicateToolbarItem);
            }

            if (IncludeDeleteToolbarItem)
            {
                _deleteToolbarItem = new ToolbarItem { Text = "Delete", Order = ToolbarItemOrder.Secondary, Priority = 2 };
                _deleteToolbarItem.SetBinding(MenuItem.CommandProperty, "DeleteConfirmedCommand");
                ToolbarItems.Add(_deleteToolbarItem);
            }
        }

        private void removeToolbarItems()
        {
            foreach (var toolbarItem in new[] { _saveToolbarItem, _duplicateToolbarItem, _deleteToolbarItem })
            {
                if (toolbarItem != null)
                    ToolbarItems.Remove(toolbarItem);
            }

            _saveToolbarItem = null;
            _duplicateToolbarItem = null;
            _deleteToolbarItem = null;
        }
    }
}
