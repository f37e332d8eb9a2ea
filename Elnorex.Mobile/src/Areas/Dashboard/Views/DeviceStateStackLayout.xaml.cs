/*
 * Builds the row shown for one device on the dashboard, with every value taken by binding to the
 * DeviceStateViewModel passed in. The constructor nests a white card holding a horizontal line
 * (icon, display name, state controls, activity indicator) above a throttle slider row. Each get
 * method creates one of these pieces and binds it by property name to the view model, which the
 * pieces inherit as their BindingContext. The view model's IsBusy flag feeds both the activity
 * indicator and the state controls, and its commands receive the taps and slider drags.
 */
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;
using Device=Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
    internal class DeviceStateStackLayout : StackLayout
    {
        /// <summary>
        /// One shared converter instance, reused by the IsBusy binding of the state controls and
        /// the IsReadOnly binding of the slider.
        /// </summary>
        private readonly BooleanNegationConverter _booleanNegationConverter = new BooleanNegationConverter();

        public DeviceStateStackLayout(DeviceStateViewModel viewModel)
        {
            Padding = Styles.ListViewRowBottomMargin;
            // The bindings created below name only the property, so they resolve against this view
            // model once the children inherit it.
            BindingContext = viewModel;
            Children.Add(new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = Styles.ThinPaddingThickness,
                Children =
                {
                    new StackLayout
                    {
                        // Zero spacing leaves gaps between the icon, name and controls to the
                        // paddings set on each child.
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0,
                        Children =
                        {
                            getIconImage(),
                            getDisplayNameStackLayout(),
                            getDeviceStatesStackLayout(),
                            getActivityStackLayout()
                        }
                    },
                    getThrottleSliderStackLayout()
                }
            });
        }

        /// <summary>
        /// The indicator is wrapped in its own layout so that visibility can be bound on the
        /// wrapper, which shows while IsBusy is true.
        /// </summary>
        private static StackLayout getActivityStackLayout()
        {
            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true
            };

            // Only Android gets a 30-unit height, matching the icons; other platforms keep the
            // indicator's default size.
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
            activityStackLayout.SetBinding(IsVisibleProperty, nameof(DeviceStateViewModel.IsBusy));
            return activityStackLayout;
        }

        /// <summary>
        /// Builds the current-value label followed by the off, auto and on icons, each icon wrapped
        /// in a padded ContentView that carries its tap gesture.
        /// </summary>
        private StackLayout getDeviceStatesStackLayout()        
        {
            var offIconImage = new Image { VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 30 };
            offIconImage.SetBinding(Image.SourceProperty, nameof(DeviceStateViewModel.OffIconImageSource));

            var autoIconImage = new Image { VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 30 };
            autoIconImage.SetBinding(Image.SourceProperty, nameof(DeviceStateViewModel.AutoIconImageSource));

            var onIconImage = new Image { VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 30 };
            onIconImage.SetBinding(Image.SourceProperty, nameof(DeviceStateViewModel.OnIconImageSource));

            var offIconImageContentView = new ContentView {Padding = Styles.ThinHorizontalPaddingHalfWidthThickness, Content = offIconImage};
            var autoIconImageContentView = new ContentView { Padding = Styles.ThinHorizontalPaddingHalfWidthThickness, Content = autoIconImage };
            var onIconImageContentView = new ContentView { Padding = Styles.ThinHorizontalPaddingHalfWidthThickness, Content = onIconImage };

            // Only the off and on icons depend on HideManualControls, passed through the negation
            // converter; the auto icon has no visibility binding and stays shown whenever this
            // layout is.
            offIconImageContentView.SetBinding(IsVisibleProperty, nameof(DeviceStateViewModel.HideManualControls),
                converter: new BooleanNegationConverter());
            onIconImageContentView.SetBinding(IsVisibleProperty, nameof(DeviceStateViewModel.HideManualControls), converter: new BooleanNegationConverter());

            // Each tap recognizer binds its command from the view model, so tapping an icon runs
            // OffCommand, AutoCommand or OnCommand with no handler code in this view.
            var offTapGestureRecognizer = new TapGestureRecognizer();
            offTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DeviceStateViewModel.OffCommand));
            offIconImageContentView.GestureRecognizers.Add(offTapGestureRecognizer);
            var autoTapGestureRecognizer = new TapGestureRecognizer();
            autoTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DeviceStateViewModel.AutoCommand));
            autoIconImageContentView.GestureRecognizers.Add(autoTapGestureRecognizer);
            var onTapGestureRecognizer = new TapGestureRecognizer();
            onTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DeviceStateViewModel.OnCommand));
            onIconImageContentView.GestureRecognizers.Add(onTapGestureRecognizer);

            var deviceStateLabel = new DisableLabel { VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = Styles.MediumLabelFontSize };
            deviceStateLabel.SetBinding(Label.TextProperty, nameof(DeviceStateViewModel.Value));
            var deviceStateLabelContentView = new ContentView { Padding = Styles.ThinHorizontalPaddingThickness, Content = deviceStateLabel };

            var deviceStatesStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Spacing = 0, Padding = Styles.ThinRightPaddingThickness,
                Children =
                {
                    deviceStateLabelContentView,
                    offIconImageContentView,
                    autoIconImageContentView, 
                    onIconImageContentView
                }
            };

            // Bound to the same IsBusy flag as the activity indicator, but through the converter,
            // so both parts follow one source value.
            deviceStatesStackLayout.SetBinding(IsVisibleProperty, nameof(DeviceStateViewModel.IsBusy), converter: _booleanNegationConverter);
            return deviceStatesStackLayout;

        }

        /// <summary>
        /// StartAndExpand lets the name take the free width of the row, which pushes the state
        /// controls and indicator toward the end.
        /// </summary>
        private static StackLayout getDisplayNameStackLayout()
        {
            var displayNameLabel = new DisableLabel { VerticalOptions = LayoutOptions.CenterAndExpand };
            displayNameLabel.SetBinding(Label.TextProperty, nameof(DeviceStateViewModel.DisplayName));
            var displayNameStackLayout = new StackLayout
            {
                Padding = Styles.ThinLeftPaddingThickness,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    displayNameLabel
                }
            };
            return displayNameStackLayout;
        }

        private static Image getIconImage()
        {
            var image = new Image {VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 30};
            image.SetBinding(Image.SourceProperty, nameof(DeviceStateViewModel.IconImageSource));
            return image;
        }

        /// <summary>
        /// Builds the throttle row, which appears only while ThrottleIsVisible is true.
        /// </summary>
        private StackLayout getThrottleSliderStackLayout()
        {
            // The 0–100 range is set in the initializer, before the Value binding below, so a
            // bound throttle such as 75 is not coerced into the slider's default 0–1 range.
            var slider = new Slider
            {
                Minimum = 0,
                Maximum = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Starting a drag runs ThrottleIsUpdating and releasing runs ThrottleCommand, so the
            // value is sent once per drag rather than on every change.
            slider.SetBinding(Slider.DragCompletedCommandProperty, nameof(DeviceStateViewModel.ThrottleCommand));
            slider.SetBinding(Slider.DragStartedCommandProperty, nameof(DeviceStateViewModel.ThrottleIsUpdating));
            slider.SetBinding(Slider.ValueProperty, nameof(DeviceStateViewModel.Throttle));
            // The slider can be dragged only when IsReadOnly, after the converter, yields true.
            slider.SetBinding(IsEnabledProperty, nameof(DeviceStateViewModel.IsReadOnly),
                converter: _booleanNegationConverter);


            var label = new Label {VerticalOptions = LayoutOptions.CenterAndExpand };
            // Shows the bound throttle with a percent sign, for example 42 becomes "42%".
            label.SetBinding(Label.TextProperty, nameof(DeviceStateViewModel.Throttle), stringFormat: "{0}%");

            var throttleSliderStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    slider,
                    label
                }
            };

            throttleSliderStackLayout.SetBinding(IsVisibleProperty, nameof(DeviceStateViewModel.ThrottleIsVisible));

            return throttleSliderStackLayout;
        }
    }
}
