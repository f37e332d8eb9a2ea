/*
 * The content of one tab of the home page. The home page calls OnAppearing / OnDisappearing when
 * the tab is selected / left and OnBackButtonPressed on back, and shows the tab's ToolbarItems in
 * its own toolbar while the tab is selected. IsAppearing tells whether the tab is on screen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class CustomTabView : ContentView
    {
        public IList<ToolbarItem> ToolbarItems { get; } = new ObservableCollection<ToolbarItem>();

        public bool IsAppearing { get; private set; }

        public virtual void OnAppearing()
        {
            IsAppearing = true;
        }

        public virtual void OnDisappearing()
        {
            IsAppearing = false;
        }

        public virtual void OnBackButtonPressed()
        {
            if (IsAppearing)
                OnDisappearing();
        }
    }
}
