namespace Elnorex.Mobile.Areas.Settings.Views
{
    using System;
    using System.Linq;

    using Elnorex.Mobile.Areas.Settings.ViewModels;
    using Elnorex.Mobile.Services;
    using Elnorex.Mobile.Views.Controls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Page for displaying a list of <see cref="Elnorex.Models.Api.DosingRecipeResponse"/> for the selected controller.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DosingRecipesPage : ContentPage
    {
        #region Fields
        private readonly AlertHandler _alertHandler;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DosingRecipesPage"/> class.
        /// </summary>
        public DosingRecipesPage()
        {
            Title = "Dosing Recipes";
            Style = Styles.ContentPageStyle;

            this.InitializeComponent();

            // add the toolbar items
            ToolbarItems.Add(new ToolbarItem(null, "plus.png", () => { Navigation.PushAsync(new DosingRecipeDetailsPage(null)); }));

            refreshDosingRecipes();
            this.DosingRecipesListView.ItemSelected += dosingRecipesListView_OnItemSelected;

            MessagingCenter.Subscribe<DosingRecipeDetailsViewModel>(this, "DosingRecipesUpdated", (m) => { refreshDosingRecipes(); });

            _alertHandler = new AlertHandler(this);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the selection of a <see cref="Elnorex.Models.Api.DosingRecipeResponse"/>, navigates to the detail page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectedItemChangedEventArgs"/> of the selection.</param>
        private void dosingRecipesListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            Navigation.PushAsync(new DosingRecipeDetailsPage((Elnorex.Models.Api.DosingRecipeResponse)e.SelectedItem));
            this.DosingRecipesListView.SelectedItem = null;
        }

        /// <summary>
        /// Refreshes the list of Dosing Recipes.
        /// </summary>
        private void refreshDosingRecipes()
        {
            this.DosingRecipesListView.ItemsSource =
                App.ApplicationService.SelectedController?.DosingRecipes?
                    .OrderBy(r => r.Name).ToList();
        }

        /// <summary>
        /// Handles the Refresh action of getting a new List of Dosing Recipes
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> of the refresh.</param>
        private async void dosingRecipesListView_OnRefreshing(object sender, EventArgs e)
        {
            try
            {
                App.ApplicationService.SelectedController = await App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);
                refreshDosingRecipes();
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
            }

            this.DosingRecipesListView.IsRefreshing = false;
        }
        #endregion
    }
}
