/*
 * Pull-to-refresh makes the bound ModulesViewModel refresh its controller, and RefreshModules
 * forwards to the view model's module refresh; both skip the call when the binding context is not
 * a ModulesViewModel.
 */
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModulesView : ContentView
    {
        /// <summary>
        /// Reading returns null when BindingContext holds another type.
        /// </summary>
        internal ModulesViewModel ViewModel
        {
            get => BindingContext as ModulesViewModel;
            set => BindingContext = value;
        }

        public ModulesView()
        {
            InitializeComponent();

            RefreshUIView.Command = new Command(async () =>
            {
                var viewModel = BindingContext as ModulesViewModel;
                if (viewModel != null)
                {
                    await viewModel.RefreshController();
                }
                // Runs after the await, and also when no view model is bound, so the spinner is
                // switched off.
                RefreshUIView.IsRefreshing = false;
            });
        }

        public void RefreshModules()
        {
            (BindingContext as ModulesViewModel)?.RefreshModules();
        }
    }
}
