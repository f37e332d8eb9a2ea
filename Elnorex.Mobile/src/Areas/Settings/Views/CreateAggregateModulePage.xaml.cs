/*
 * Builds the page's view model from the constructor arguments and app-wide services, binds it to
 * the XAML fields for product and name, and shows only the save action. Every view model property
 * change is passed on to the base page's OnChanged along with the current saving flag.
 */
using System;
using System.ComponentModel;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Operational;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAggregateModulePage : SaveDeletePage
    {
        private readonly CreateAggregateModuleViewModel _viewModel;

        public CreateAggregateModulePage(Guid? moduleGuid, 
            Guid? containerGuid,
            ProductType productType,
            string vendorProductName)
            : base()
        {
            _viewModel = new CreateAggregateModuleViewModel(
                moduleGuid,
                containerGuid,
                productType,
                vendorProductName,
                App.ApplicationService,
                App.CloudApiClient,
                Navigation, 
                new Mobile.Services.AlertHandler(this));

            Title = "Create Aggregate Module";
            Style = Styles.ContentPageStyle;

            // The binding context is set before InitializeComponent, so the XAML bindings to
            // ProductTypeDescription and Name attach to this view model as the controls are
            // created.
            BindingContext = _viewModel;

            InitializeComponent();

            // This page only creates and saves, so the delete toolbar item is turned off and the
            // page starts ready.
            IncludeDeleteToolbarItem = false;
            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Runs for every property change whatever its name, passing the current IsSaving
            // value; the third argument is always false here.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, false);
        }
    }
}
