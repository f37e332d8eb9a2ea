/*
 * Shades a list row by the selection state of its bound SelectableView. It subscribes to that
 * item's PropertyChanged and recolors whenever IsSelected changes, and IsDarkStyle picks one of
 * two palettes.
 */
using System.ComponentModel;
using Elnorex.Mobile.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class ListItemStackLayout : StackLayout
    {
        private SelectableView _selectableView;
        /// <summary>
        /// This is read only when recoloring, so changing it has no effect until the next bind or
        /// selection change.
        /// </summary>
        public bool IsDarkStyle { get; set; }

        public ListItemStackLayout()
        {
            Style = Styles.FormItemStyle;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext == null)
                return;

            // Unhooking the old item stops it from recoloring this row after a rebind and avoids a
            // double subscription.
            if (_selectableView != null)
                _selectableView.PropertyChanged -= selectableView_OnPropertyChanged;
            _selectableView = BindingContext as SelectableView;
            if (_selectableView == null)
                return;

            // The color is set now because the handler only fires on later changes.
            updateBackgroundColor();
            _selectableView.PropertyChanged += selectableView_OnPropertyChanged;
        }

        private void selectableView_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != nameof(SelectableView.IsSelected))
                return;

            updateBackgroundColor();
        }

        private void updateBackgroundColor()
        {
            // Dark style uses a fixed shade when selected and transparent otherwise; light style
            // uses Styles.Gray when selected and white otherwise.
            if (IsDarkStyle)
                BackgroundColor = _selectableView.IsSelected ? Color.FromHex("373E4E") : Color.Transparent;
            else
                BackgroundColor = _selectableView.IsSelected ? Styles.Gray : Color.White;
        }
    }
}
