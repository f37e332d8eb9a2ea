/*
 * Builds the settings menu page. The constructor binds a SettingsMenuViewModel, and OnAppearing
 * rebuilds the list of menu items each time the page is shown. The list depends on the currently
 * selected controller. Two entries change their label depending on whether the selection is a
 * room. Motor Controls and Dosing Recipes are added only when the controller enables them.
 */
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Controls;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Settings.Views
{
    public partial class SettingsMenuPage : ContentPage
    {
        /// <summary>
        /// Labels for the two entries whose text switches between the controller and room wording.
        /// </summary>
        public const string ControllerProfileName = "Controller Profile";
        public const string RoomProfileName = "Room Profile";
        public const string ConfigureModulesLabel = "Configure Modules";
        public const string ConfigureEquipmentLabel = "Configure Equipment";

        public SettingsMenuPage()
        {
            Title = "Settings";
            Style = Styles.ContentPageStyle;

            BindingContext = new SettingsMenuViewModel(
                new PageFactory(Navigation),
                App.ApplicationService,
                new AlertHandler(this),
                App.BiometricService);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // A missing service or selection counts as not a room.
            var isRoom = App.ApplicationService?.SelectedController?.IsRoom == true;

            // Built fresh on every appearance, so changes to the selected controller show up when
            // returning to this page.
            var items = new List<SimpleMenuItem>
            {
                new SimpleMenuItem
                {
                    Name = isRoom ? RoomProfileName : ControllerProfileName,
                    Icon = "&#xe8a5;" // account_box
                },
                new SimpleMenuItem
                {
                    Name = "Add New Hardware",
                    Icon = "&#xe147;" // add_box
                },
                new SimpleMenuItem
                {
                    Name = isRoom ? ConfigureEquipmentLabel : ConfigureModulesLabel,
                    Icon = "&#xf102;" // settings_input_composite
                },
                new SimpleMenuItem
                {
                    Name = "Update Controller WiFi",
                    Icon = "&#xe63e;" // live_help
                },
                new SimpleMenuItem
                {
                    Name = "Preferences",
                    Icon = "&#xe894;" // settings
                },
                new SimpleMenuItem
                {
                    Name = "Help",
                    Icon = "&#xe887;" // help
                },
                new SimpleMenuItem
                {
                    Name = "Log Out",
                    Icon = "&#xe9ba;" // exit_to_app
                }
            };

            // Index 3 places the item right after the profile, add-hardware and configure entries.
            if (App.ApplicationService.SelectedController?.EnableMotorControls ?? false)
            {
                // Add near the top after other control-related items
                items.Insert(3, new SimpleMenuItem
                {
                    Name = "Motor Controls",
                    Icon = "&#xec12;" // three-horizontal-bars
                });
            }

            // When both flags are set, Dosing Recipes is inserted at 3 after Motor Controls and
            // pushes it to 4. The order then runs: profile, Add New Hardware, configure, Dosing
            // Recipes, Motor Controls, Update Controller WiFi, and the rest.
            if (App.ApplicationService.SelectedController?.EnableInlineDosing ?? false)
            {
                // Add near the top after other control-related items
                items.Insert(3, new SimpleMenuItem
                {
                    Name = "Dosing Recipes",
                    Icon = "&#xea4b;" // loupe
                });
            }


            // Assigning a new list replaces whatever the previous appearance showed.
            SettingsMenuListView.ItemsSource = items;
        }
    }
}
