/*
 * Code-behind for a tappable menu entry that, when tapped under a FlyoutPage, hides the flyout and
 * pushes a new dashboard page onto the detail navigation stack.
 */
using Elnorex.Mobile.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.ControllerList.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrgDashboardButton : ContentView
    {
        public OrgDashboardButton()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Any other main page type makes the tap do nothing.
            if (Application.Current.MainPage is FlyoutPage main)
            {
                var p = new OrgDashboardPage();
                main.IsPresented = false;
                main.Detail.Navigation.PushAsync(new OrgDashboardPage());
            }
        }
    }
}
