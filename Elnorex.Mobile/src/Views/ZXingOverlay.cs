/*
 * Draws an overlay as a five-row Grid: translucent gray bands at the top and bottom, a reticle
 * image in the middle row, and empty rows in between. The top band shows bound prompt text plus a
 * status area. In that area a sample QR image, a spinner and a success message take turns, driven
 * by the IsRegistering and RegistrationSucceeded setters. The bottom band holds two panels in the
 * same cell, a help text with a button and a serial number entry, and the two event handlers swap
 * which one is visible. A typed serial number leaves the overlay only through ManualEntryCommand.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views
{
    public class ZXingOverlay : Grid
    {
        private readonly StackLayout _havingTroubleStackLayout;
        private readonly StackLayout _manualEntryStackLayout;
        /// <summary>
        /// Created by a field initializer, before the constructor body runs, so the constructor can
        /// subscribe to its Completed event and place it in the manual entry panel.
        /// </summary>
        private readonly Entry _serialNumberEntry = new Entry { FontSize = Styles.MediumLabelFontSize };
        private readonly ActivityIndicator _activityIndicator;
        private readonly Image _sampleQrCodeImage;
        private readonly Label _registeredSuccessfullyLabel;

        /// <summary>
        /// TopText and BottomText default to the empty string, so the labels bound to them start
        /// blank.
        /// </summary>
        public static readonly BindableProperty TopTextProperty =
          BindableProperty.Create("TopText", typeof(string), typeof(ZXingOverlay), string.Empty);

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }

        public static readonly BindableProperty BottomTextProperty =
          BindableProperty.Create("BottomText", typeof(string), typeof(ZXingOverlay), string.Empty);

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set => SetValue(BottomTextProperty, value);
        }

        /// <summary>
        /// Has no default, so it is null until a consumer sets it. serialNumberEntry_OnCompleted
        /// calls Execute on it without checking for null or CanExecute, so it must be set before
        /// the user can finish typing a serial number.
        /// </summary>
        public static readonly BindableProperty ManualEntryCommandProperty =
          BindableProperty.Create("ManualEntryCommand", typeof(ICommand), typeof(ZXingOverlay));

        public ICommand ManualEntryCommand
        {
            get => (ICommand)GetValue(ManualEntryCommandProperty);
            set => SetValue(ManualEntryCommandProperty, value);
        }

        /// <summary>
        /// Write-only. This setter and RegistrationSucceeded both drive the sample image's
        /// visibility, and neither hides the other's element, so the last call wins. Setting
        /// RegistrationSucceeded = true and then IsRegistering = false shows the sample image next
        /// to the success label.
        /// </summary>
        public bool IsRegistering
        {
            set
            {
                _sampleQrCodeImage.IsVisible = !value;
                _activityIndicator.IsVisible = value;
            }
        }

        public bool RegistrationSucceeded
        {
            set
            {
                _sampleQrCodeImage.IsVisible = !value;
                _registeredSuccessfullyLabel.IsVisible = value;
            }
        }

        /// <summary>
        /// Sets itself as BindingContext so the Binding("TopText") and Binding("BottomText") paths
        /// below resolve against this overlay's own bindable properties.
        /// </summary>
        public ZXingOverlay()
        {
            BindingContext = this;

            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            // Star weights 1, 0.5, 1, 0.5 and 1 sum to 4. On an 800-unit-tall overlay the rows get
            // 200, 100, 200, 100 and 200. Rows 1 and 3 receive no children and stay uncovered.
            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.5, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(0.5, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            // Rows 0 and 4 each get a gray BoxView at 0.8 opacity as a backdrop. The labels and
            // panels are added to the same cells later, so they draw above it.
            Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.Gray,
                Opacity = 0.8
            },
            0,
            0);
            Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("qrscanreticle.png"),
                Opacity = 0.7
            },
            0,
            2);
            Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.Gray,
                Opacity = 0.8
            },
            0,
            4);

            Label topLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontSize = Styles.LargeLabelFontSize,
                AutomationId = "zxingOverlay_TopLabel"
            };
            // Only the sample image starts visible. The spinner is already running but hidden, and
            // the success label is hidden too; both are revealed only through the two state
            // setters.
            _sampleQrCodeImage = new Image
            {
                HeightRequest = 50,
                Margin = new Thickness(10, 0),
                Source = ImageSource.FromFile("sampleqrcode.png"),
            };
            _activityIndicator = new ActivityIndicator()
            {
                IsRunning = true,
                IsVisible = false,
                Margin = new Thickness(10, 0)
            };
            _registeredSuccessfullyLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.DarkGreen,
                FontSize = Styles.LargeLabelFontSize,
                FontAttributes = FontAttributes.Bold,
                Text = "Module was registered successfully.",
                IsVisible = false
            };

            topLabel.SetBinding(Label.TextProperty, new Binding("TopText"));
            // topLabel, the sample image, the spinner and the success label stack vertically in
            // row 0.
            Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    topLabel,
                    _sampleQrCodeImage,
                    _activityIndicator,
                    _registeredSuccessfullyLabel
                }
            }, 0, 0);

            Label bottomLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.Black,
                FontSize = Styles.MediumLabelFontSize,
                AutomationId = "zxingOverlay_BottomLabel"
            };

            bottomLabel.SetBinding(Label.TextProperty, new Binding("BottomText"));

            var manualEntryButton = new Button
            {
                Text = "Enter code manually",
                HorizontalOptions = LayoutOptions.Center
            };
            manualEntryButton.Clicked += manualEntryButton_OnClicked;

            _havingTroubleStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    bottomLabel,
                    manualEntryButton
                }
            };

            // Starts hidden. It shares row 4 with _havingTroubleStackLayout, and the two handlers
            // always flip both panels together so only one shows at a time.
            _manualEntryStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(50, 0),
                Children =
                {
                    new Label
                    {
                        Text = "Enter the serial number to be registered:"
                    },
                    _serialNumberEntry
                },
                IsVisible = false
            };
            _serialNumberEntry.Completed += serialNumberEntry_OnCompleted;

            Children.Add(_havingTroubleStackLayout, 0, 4);
            Children.Add(_manualEntryStackLayout, 0, 4);
        }

        /// <summary>
        /// Switches back to the help panel, passes the typed text to ManualEntryCommand, then
        /// clears the entry. The text is read before it is cleared, so the command receives what
        /// the user typed.
        /// </summary>
        private void serialNumberEntry_OnCompleted(object sender, System.EventArgs e)
        {
            _havingTroubleStackLayout.IsVisible = true;
            _manualEntryStackLayout.IsVisible = false;
            ManualEntryCommand.Execute(_serialNumberEntry.Text);
            _serialNumberEntry.Text = string.Empty;
        }

        /// <summary>
        /// Shows the manual entry panel in place of the help panel and requests focus for the
        /// serial number entry so typing can start at once.
        /// </summary>
        private void manualEntryButton_OnClicked(object sender, System.EventArgs e)
        {
            _havingTroubleStackLayout.IsVisible = false;
            _manualEntryStackLayout.IsVisible = true;
            _serialNumberEntry.Focus();
        }
    }
}
