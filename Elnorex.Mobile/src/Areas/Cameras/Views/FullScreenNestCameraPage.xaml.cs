/*
 * Shows one camera full screen, titled with the camera's name and bound to the view model it
 * receives from the caller.
 */
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    public partial class FullScreenNestCameraPage : ContentPage
    {
        private readonly NestCameraViewModel _nestCameraViewModel;
        
        public FullScreenNestCameraPage(NestCameraViewModel nestCameraViewModel)
        {
            _nestCameraViewModel = nestCameraViewModel;
            Title = nestCameraViewModel.NestCamera.name;
            BindingContext = _nestCameraViewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so coming back to this page calls
            // Start again.
            _nestCameraViewModel.Start();
        }
    }
}
