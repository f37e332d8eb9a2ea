/*
 * Lists the selected controller's array-controller modules by name, and opens a details page for a
 * tapped row or, from the toolbar plus button, for a new one. The list is rebuilt by
 * refreshMotorControls from App.ApplicationService.SelectedController when the page is built,
 * after pull-to-refresh reloads the controller, and when a "MotorControlsUpdated" or
 * "CurrentControllerUpdated" message arrives. Errors from the reload are shown through the page's
 * alert handler.
 */
using System;
using System.Linq;
using System.Reflection;
using SkiaSharp;
using Telerik.XamarinForms.Chart;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Services.SignalR;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Mobile.Views.Widgets;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotorControlsPage : ContentPage
    {
        private readonly AlertHandler _alertHandler;

        public MotorControlsPage()
        {
            _alertHandler = new AlertHandler(this);

            Title = "Motor Controls";
            Style = Styles.ContentPageStyle;
            InitializeComponent();

            ToolbarItems.Add(new ToolbarItem(null, "plus.png", () =>
            {
                // A null module opens the details page with nothing loaded, for creating a new
                // motor control.
                Navigation.PushAsync(new MotorControlDetailsPage(null));
            }));

            refreshMotorControls();

            MotorControlsListView.ItemSelected += motorControlsListView_OnItemSelected;

            // The page itself is the subscriber, so a save on the details page rebuilds this list
            // when the user navigates back.
            MessagingCenter.Subscribe<MotorControlDetailsViewModel>(this, "MotorControlsUpdated", m =>
            {
                refreshMotorControls();
            }, null);
            MessagingCenter.Subscribe<ApplicationService>(this, "CurrentControllerUpdated", m => refreshMotorControls());
        }

        private void motorControlsListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) { return; }

            var module = ((MotorControlViewModel)e.SelectedItem).Module;
            // Clearing the selection lets the same row be tapped again; it raises ItemSelected
            // once more with a null item, which the guard above ignores.
            MotorControlsListView.SelectedItem = null;

            Navigation.PushAsync(new MotorControlDetailsPage(module));
        }

        private async void motorControlsListView_OnRefreshing(object sender, EventArgs e)
        {
            try
            {
                await App.ApplicationService.RefreshController();
                refreshMotorControls();
            }
            catch (Exception exc)
            {
                await _alertHandler.DisplayAlert(exc);
            }

            // Reset after success or a handled failure so the refresh spinner stops either way.
            MotorControlsListView.IsRefreshing = false;
        }

        private void refreshMotorControls()
        {
            var selectedController = App.ApplicationService.SelectedController;
            // With no controller selected, the list is emptied.
            if (selectedController == null)
            {
                MotorControlsListView.ItemsSource = null;
                return;
            }

            // Only ArrayController modules are shown; for example modules "C" (ArrayController),
            // "A" (another type) and "B" (ArrayController) produce rows B then C.
            MotorControlsListView.ItemsSource = selectedController
                .Modules
                .Where(m => m.ProductType == ProductType.ArrayController)
                .OrderBy(r => r.Name)
                .Select(r => new MotorControlViewModel()
                {
                    Name = r.Name,
                    Module = r
                })
                .ToList();
        }
    }
}
