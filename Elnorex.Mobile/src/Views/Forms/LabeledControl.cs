/*
 * Wraps a given view beneath a header row made of a title label and an info icon, giving
 * subclasses a titled form field. A subclass passes its input view to the base constructor, or
 * calls Initialize itself after the parameterless one; only then do Content, Control and the
 * shared TapGestureRecognizer exist. Static change callbacks push Title and TitleWidthRequest into
 * the header, and a non-blank InfoTooltip makes the icon visible. The title's width is recomputed
 * whenever the header width or the icon's measured size changes. Tapping the icon shows the
 * tooltip in an alert on the application's main page.
 */
using System;
using Elnorex.Mobile.Views.Controls;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
	class LabeledControl : ContentView
	{
        public static BindableProperty TitleProperty =
        BindableProperty.Create("Title", typeof(string), typeof(LabeledEntry), default(string), BindingMode.TwoWay, null, onTitleChanged);

        public static BindableProperty TitleWidthRequestProperty =
            BindableProperty.Create("TitleWidthRequest", typeof(int), typeof(LabeledEntry), 100, BindingMode.TwoWay, null, onTitleWidthRequestChanged);

        /// <summary>
        /// No change callback here; LabeledEntry watches PropertyChanged for this name instead.
        /// </summary>
        public static BindableProperty IsReadOnlyProperty =
            BindableProperty.Create("IsReadOnly", typeof(bool), typeof(EntryWithSuffixView), false, BindingMode.TwoWay);

        /// <summary>
        /// Drives only the icon's visibility and the alert text; a blank or whitespace value hides
        /// the icon.
        /// </summary>
        public static BindableProperty InfoTooltipProperty =
            BindableProperty.Create("InfoTooltip", typeof(string), typeof(LabeledControl), null, BindingMode.TwoWay, null, onInfoTooltipChanged);

        public static BindableProperty InfoCommandProperty =
            BindableProperty.Create("InfoCommand", typeof(System.Windows.Input.ICommand), typeof(LabeledControl), null, BindingMode.TwoWay, null, null);


        /// <summary>
        /// Built by constructLabeledControl in both constructors, so the static callbacks can use
        /// them before Initialize runs.
        /// </summary>
        FormTitleLabel _titleLabel;
        FontAwesomeLabel _infoIcon;
        Grid _header;

        /// <summary>
        /// Created in Initialize and handed to FormItemStackLayout with the content; subclasses set
        /// its Command to react to taps on the field.
        /// </summary>
        protected TapGestureRecognizer TapGestureRecognizer { get; set; }
        /// <summary>
        /// The wrapped input view; subclasses cast it back to their concrete type after the base
        /// constructor returns.
        /// </summary>
        protected View Control { get; set; }

        internal FormTitleLabel FormTitleLabel => _titleLabel;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public int TitleWidthRequest
        {
            get => (int)GetValue(TitleWidthRequestProperty);
            set => SetValue(TitleWidthRequestProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public string InfoTooltip
        {
            get => (string)GetValue(InfoTooltipProperty);
            set => SetValue(InfoTooltipProperty, value);
        }

        public System.Windows.Input.ICommand InfoCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(InfoCommandProperty);
            set => SetValue(InfoCommandProperty, value);
        }

        public LabeledControl(View view)
        {
            constructLabeledControl();
            Initialize(view);
        }

        /// <summary>
        /// Leaves Content, Control and TapGestureRecognizer null until a subclass calls Initialize.
        /// </summary>
        public LabeledControl()
        {
            constructLabeledControl();
        }

        protected void Initialize(View view)
        {
            TapGestureRecognizer = new TapGestureRecognizer();
            Content = new FormItemStackLayout(new View[] { _header, view }, TapGestureRecognizer);
            Control = view;

            // Replaces any earlier InfoCommand; the icon's recognizer keeps this instance, so
            // assigning InfoCommand later does not change what an icon tap runs.
            InfoCommand = new Command(() => ShowInfoTooltip());
            _infoIcon.GestureRecognizers.Add(new TapGestureRecognizer { Command = InfoCommand });

            // Gives the title its first WidthRequest, since the default TitleWidthRequest of 100
            // never fires the change callback.
            UpdateLabeledControlWidth();
        }

        void constructLabeledControl()
        {
            _titleLabel = new FormTitleLabel();
            _titleLabel.HorizontalOptions = LayoutOptions.Fill;

            _infoIcon = new FontAwesomeLabel
            {
                Text = "\uF05A",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Opacity = 0.5,
                Padding = new Thickness(5, 4),
                IsVisible = false,
            };
            // The icon's width is only known after layout, so the title width is recomputed once
            // it is measured.
            _infoIcon.SizeChanged += InfoIcon_SizeChanged;

            _header = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
            };

            // The star column gives the title whatever the auto-sized icon column leaves.
            _header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(_titleLabel, 0);
            Grid.SetColumn(_infoIcon, 1);

            // Mirrors the TitleWidthRequest default; UpdateLabeledControlWidth reads this
            // WidthRequest as the total header width.
            _header.MinimumWidthRequest = 100;
            _header.WidthRequest = 100;

            _header.Children.Add(_titleLabel);
            _header.Children.Add(_infoIcon);
        }

        static void onInfoTooltipChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // Objects of other types are ignored; every static callback in these fields uses the
            // same guard.
            if (!(bindableObject is LabeledControl labeledControl))
            {
                return;
            }
            var newInfoTooltip = (string)newValue;
            labeledControl._infoIcon.IsVisible = !string.IsNullOrWhiteSpace(newInfoTooltip);
        }

        static void onTitleChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledControl labeledControl))
            {
                return;
            }
            labeledControl._titleLabel.Text = (string)newValue;
        }

        static void onTitleWidthRequestChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledControl labeledControl))
            {
                return;
            }

            // The header width is set first because UpdateLabeledControlWidth reads it back.
            labeledControl._header.WidthRequest = (int)newValue;
            labeledControl.UpdateLabeledControlWidth();
        }

        void InfoIcon_SizeChanged(object sender, EventArgs e)
        {
            UpdateLabeledControlWidth();
        }

        /// <summary>
        /// Example: a header of 100 with a visible icon 30 wide gives the title 70; a hidden icon
        /// gives it 100; a header of 20 with that icon clamps to 0.
        /// </summary>
        void UpdateLabeledControlWidth()
        {
            var infoLabelWidth = 0d;
            // Before layout the icon's Width is not positive, so it counts as zero until
            // SizeChanged runs this again.
            if (_infoIcon.IsVisible && _infoIcon.Width > 0)
            {
                infoLabelWidth = _infoIcon.Width;
            }


            _titleLabel.WidthRequest = Math.Max(_header.WidthRequest - infoLabelWidth, 0);
        }

        void ShowInfoTooltip()
        {
            // InfoCommand is public and can be executed directly, so a blank tooltip is checked
            // here as well.
            if (string.IsNullOrWhiteSpace(InfoTooltip))
            {
                return;
            }

            // A null Title becomes an empty alert heading.
            Application.Current.MainPage.DisplayAlert(Title ?? "", InfoTooltip, "Ok");
        }
    }
}
