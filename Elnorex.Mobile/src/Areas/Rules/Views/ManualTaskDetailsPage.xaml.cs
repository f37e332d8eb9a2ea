/*
 * Hosts the view model that creates or edits a manual task inside a save/delete page frame, and
 * feeds the view model's busy flags into the page's toolbar state. Controller update failures
 * broadcast through MessagingCenter are shown as alerts while the page is on screen. The
 * subscription made in OnAppearing is removed in OnDisappearing.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    public partial class ManualTaskDetailsPage : SaveDeletePage
    {
        private readonly ManualTaskDetailsViewModel _viewModel;
        private readonly AlertHandler _alertHandler;

        /// <summary>
        /// A null task means a new one is being created, so the delete toolbar item is left off.
        /// </summary>
        public ManualTaskDetailsPage(ManualTaskResponse manualTask = null)
        {
            _alertHandler = new AlertHandler(this);
            _viewModel = new ManualTaskDetailsViewModel(manualTask,
                App.ApplicationService,
                null,
                App.RulesUpdateService,
                _alertHandler,
                Navigation);

            Title = "Manual Task Details";
            Style = Styles.ContentPageStyle;
            BindingContext = _viewModel;
            
            InitializeComponent();

            // A read-only task returns early, so Status, the delete item and the property-change
            // hook are never set.
            if (_viewModel.IsReadOnly)
            {
                return;
            }
            
            IncludeDeleteToolbarItem = manualTask != null;
            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The subscription is keyed on this page and on the exact message name, which lets the
            // matching Unsubscribe remove it.
            MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed", async s =>
            {
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);
            });
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every view model property change is forwarded with the current saving and processing
            // flags, so the base page can update its state.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
