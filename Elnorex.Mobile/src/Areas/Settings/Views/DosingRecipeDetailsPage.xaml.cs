/*
 * Shows a dosing recipe for editing on a save/delete page, with a view model as binding context
 * whose property changes are passed on to the base page.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DosingRecipeDetailsPage : SaveDeletePage
    {
        private readonly DosingRecipeDetailsViewModel _viewModel;

        public DosingRecipeDetailsPage(DosingRecipeResponse dosingRecipe)
        {
            _viewModel = new DosingRecipeDetailsViewModel(dosingRecipe, new PageFactory(Navigation), App.ApplicationService, App.RulesUpdateService, App.SensorReadingConverter, Navigation, 
                new AlertHandler(this));

            Title = "Dosing Recipe Details";
            Style = Styles.ContentPageStyle;

            // The binding context is set before InitializeComponent so the XAML bindings resolve
            // against this view model.
            BindingContext = _viewModel;

            InitializeComponent();

            // A null recipe gets no delete toolbar item.
            IncludeDeleteToolbarItem = dosingRecipe != null;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every property change is passed on with the current saving and processing flags.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);

            // Only a change that turns EnableTargetTDS on runs the entry view's tapped command;
            // the null checks skip it when the view or command is missing.
            if (propertyChangedEventArgs.PropertyName == nameof(_viewModel.EnableTargetTDS) && _viewModel.EnableTargetTDS)
            {
                targetTDSEntryView?.TappedCommand?.Execute(null);
            }
        }
    }
}
