/*
 * Shows a journal image's details bound to its view model, and passes each property change of that
 * model, together with its current saving and processing flags, to the base page's change handler.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Views.Pages;

namespace Elnorex.Mobile.Areas.Journal.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageDetailsPage : SaveDeletePage
    {
        private readonly JournalImageViewModel _viewModel;

        public ImageDetailsPage(JournalImageViewModel viewModel)
        {
	        _viewModel = viewModel;
	        
            Title = "Image Details";
            Style = Styles.ContentPageStyle;
            BindingContext = viewModel;
            
            InitializeComponent();

            IncludeSaveToolbarItem = false;

            Status = SaveDeletePageStatus.Ready;

            _viewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Both flags are read from the stored model rather than from sender, and they are
            // forwarded for every property name.
            OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
        }
    }
}
