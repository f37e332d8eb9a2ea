/*
 * Shows a journal note's details bound to its view model, then subscribes so that each property
 * change reaches the base page's change handler with the model's saving and processing flags.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Views.Pages;

namespace Elnorex.Mobile.Areas.Journal.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteDetailsPage : SaveDeletePage
	{
		private readonly JournalNoteViewModel _viewModel;

		public NoteDetailsPage(JournalNoteViewModel viewModel)
		{
			_viewModel = viewModel;

			Title = "Note Details";
			Style = Styles.ContentPageStyle;
		    // Set before InitializeComponent, so the XAML bindings resolve against the note model
		    // as they are created.
		    BindingContext = viewModel;
            
			InitializeComponent();

			Status = SaveDeletePageStatus.Ready;

			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, _viewModel.IsProcessing);
		}
	}
}
