/*
 * Builds one dashboard row for a manual task in code, laying out a name column, a duration picker,
 * start and stop icons and a busy indicator side by side. Every child binds to the
 * ManualTaskViewModel passed in, so the row holds no state of its own apart from a shared negation
 * converter. The action icons and the indicator bind to the same IsStarting property in opposite
 * senses, so exactly one of them is visible at any moment. Taps on the icons run the view model's
 * StartCommand and StopCommand.
 */
using System.ComponentModel;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Sensors.Services;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Services;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    class ManualTaskStackLayout : StackLayout
    {
        /// <summary>
        /// A single converter instance is reused by the bindings of this row that need to invert a
        /// boolean.
        /// </summary>
        readonly BooleanNegationConverter _booleanNegationConverter = new BooleanNegationConverter();

        public ManualTaskStackLayout(ManualTaskViewModel viewModel)
        {
            // The outer padding gives the gap below the row, while the white inner StackLayout
            // holds the visible content.
            Padding = Styles.ListViewRowBottomMargin;
            
            BindingContext = viewModel;

            Children.Add(new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = Styles.ThinPaddingThickness,
                Children =
                {
                        new StackLayout
                        {
                            // The horizontal layout with no spacing places the four parts in the
                            // order they are added: the name column grows to take the free width,
                            // and the others are pushed towards the end.
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0,
                            Children =
                            {
                                getDisplayNameStackLayout(),
                                getTimerPicker(),
                                getActionsStackLayout(),
                                getActivityStackLayout()
                            }
                        }
                    }
            });
        }

        StackLayout getActionsStackLayout()
        {
            var startImage = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 30,
            };
            startImage.SetBinding(Image.SourceProperty, "StartIconImageSource");

            var stopImage = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 30
            };
            stopImage.SetBinding(Image.SourceProperty, "StopIconImageSource");

            // Each icon is wrapped in a padded ContentView and the tap recognizer is attached to
            // that wrapper, so a tap on the padding around the image also runs the command.
            var startContentView = new ContentView
            {
                Padding = Styles.ThinHorizontalPaddingHalfWidthThickness,
                Content = startImage
            };

            var stopContentView = new ContentView
            {
                Padding = Styles.ThinHorizontalPaddingHalfWidthThickness,
                Content = stopImage
            };

            var startTapGestureRecognizer = new TapGestureRecognizer();
            startTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "StartCommand");
            startContentView.GestureRecognizers.Add(startTapGestureRecognizer);

            var stopTapGestureRecognizer = new TapGestureRecognizer();
            stopTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "StopCommand");
            stopContentView.GestureRecognizers.Add(stopTapGestureRecognizer);

            var taskStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 0,
                Padding = Styles.ThinRightPaddingThickness,
                Children =
                {
                    startContentView,
                    stopContentView
                }
            };

            // Because of the negation converter, the start and stop icons are hidden while
            // IsStarting is true, which is when the activity stack below is shown instead.
            taskStackLayout.SetBinding(IsVisibleProperty, "IsStarting", converter: _booleanNegationConverter);

            return taskStackLayout;
        }

        static StackLayout getActivityStackLayout()
        {
            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true
            };
            // The fixed height is applied on Android only; on other platforms the indicator keeps
            // its default size.
            if (Device.RuntimePlatform == "Android")
            {
                activityIndicator.HeightRequest = 30;
            }

            var activityStackLayout = new StackLayout
            {
                Children =
                {
                    activityIndicator
                }
            };
            // This binding has no converter, so the spinner appears exactly when the action icons
            // from getActionsStackLayout are hidden.
            activityStackLayout.SetBinding(IsVisibleProperty, "IsStarting");
            return activityStackLayout;
        }

        static StackLayout getDisplayNameStackLayout()
        {
            var disableLabel = new DisableLabel
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            disableLabel.SetBinding(Label.TextProperty, "DisplayName");

            var dosingRecipeNameLabel = new Label { FontSize = Styles.MicroLabelFontSize };
            dosingRecipeNameLabel.SetBinding(Label.TextProperty, "DosingRecipeName");
            // Visibility is driven by the same DosingRecipeName value through IsNotNullConverter,
            // so the small recipe label can disappear entirely rather than take up an empty line.
            dosingRecipeNameLabel.SetBinding(IsVisibleProperty, "DosingRecipeName", converter: new IsNotNullConverter());

            var displayNameStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    disableLabel,
                    dosingRecipeNameLabel
                }
            };

            return displayNameStackLayout;
        }

        TimerPicker getTimerPicker()
        {
            var timePicker = new TimerPicker
            {
                HorizontalOptions = LayoutOptions.End,
                TextColor = Styles.TextColor,
            };
            // The two-way binding writes a picked duration back to the view model's Duration, and
            // the picker becomes read-only while IsStarted is true.
            timePicker.SetBinding(TimerPicker.TimeProperty, "Duration", mode: BindingMode.TwoWay);
            timePicker.SetBinding(TimerPicker.IsReadOnlyProperty, "IsStarted");
            return timePicker;
        }
    }
}
