/*
 * Tab page that lists the cameras. It builds its own view model from the shared cloud client,
 * loads it the first time the tab appears, and opens settings from a menu item.
 */
using System;
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    public partial class NestCamerasPage : CustomTabView
    {
        private readonly NestCamerasViewModel _viewModel;
        private bool _isInitialized;

        public NestCamerasPage(Page page)
        {
            Style = Styles.ContentPageStyle;
            
            InitializeComponent();
            
            // Alerts are shown through the page passed in, not through this tab view.
            _viewModel = new NestCamerasViewModel(App.CloudApiClient, Navigation, new AlertHandler(page));
            BindingContext = _viewModel;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // If Init throws, the flag stays false and the next appearance tries again.
            if (_isInitialized) return;
            
            await _viewModel.Init();

            _isInitialized = true;
        }
        
        private void settingsMenuItem_OnClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SettingsMenuPage());
        }
    }
}
