/*
 * Shows a threshold entry with an on/off switch and a tappable area. Tapping the area runs the
 * view model's EditCommand. The IsToggled bindable property and the switch mirror each other.
 * IsReadOnly removes the tap command and disables the switch. The threshold label text is copied
 * from the view model whenever a property that changes its formatting is raised.
 */
using Elnorex.Mobile.Areas.Rules.ViewModels;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleThresholdEntry
    {
        /// <summary>
        /// Defaults to 100. The change callback only runs when the value actually changes, so the
        /// switch column's width is only set once a different width is assigned.
        /// </summary>
        public static BindableProperty TitleWidthRequestProperty =
            BindableProperty.Create("TitleWidthRequest", typeof(int), typeof(LabeledThresholdEntry), 100,
                propertyChanged: onTitleWidthRequestChanged);

        /// <summary>
        /// TwoWay by default, so a flip of the switch flows back out to whatever the property is
        /// bound to.
        /// </summary>
        public static BindableProperty IsToggledProperty =
            BindableProperty.Create("IsToggled", typeof(bool), typeof(ToggleThresholdEntry), false, defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: onIsToggledChanged);

        public static BindableProperty IsReadOnlyProperty =
            BindableProperty.Create("IsReadOnly", typeof(bool), typeof(ToggleThresholdEntry), false, propertyChanged: onIsReadOnlyChanged);

        public int TitleWidthRequest
        {
            get { return (int)GetValue(TitleWidthRequestProperty); }
            set { SetValue(TitleWidthRequestProperty, value); }
        }

        public bool IsToggled
        {
            get { return (bool)GetValue(IsToggledProperty); }
            set { SetValue(IsToggledProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        private readonly TapGestureRecognizer _tapGestureRecognizer;

        public ToggleThresholdEntry()
        {
            // Subscribed before the XAML loads, so the label refresh handler is in place from the
            // start.
            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;

            InitializeComponent();

            _tapGestureRecognizer = new TapGestureRecognizer { Command = ViewModel.EditCommand };

            // The inner layout is bound to the entry's own view model rather than the binding
            // context inherited from the page.
            MainStackLayout.BindingContext = ViewModel;
            MainStackLayout.GestureRecognizers.Add(_tapGestureRecognizer);

            IsToggledSwitch.Toggled += isToggledSwitch_OnToggled;
        }

        private void isToggledSwitch_OnToggled(object sender, ToggledEventArgs toggledEventArgs)
        {
            // The switch writes its state back into IsToggled. For example, flipping it on sets
            // IsToggled to true, and the change callback then sets the switch to true. The switch
            // already holds true, so the loop stops.
            IsToggled = toggledEventArgs.Value;
        }

        private static void onIsReadOnlyChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ToggleThresholdEntry;

            if (thresholdEntry == null) return;

            // True removes the tap command so tapping does nothing; false puts EditCommand back
            // and re-enables the switch.
            thresholdEntry._tapGestureRecognizer.Command = (bool)newValue ? null : thresholdEntry.ViewModel.EditCommand;

            thresholdEntry.IsToggledSwitch.IsEnabled = !(bool)newValue;
        }

        private static void onIsToggledChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ToggleThresholdEntry;

            if (thresholdEntry == null) return;

            // Keeps the switch in step when IsToggled is set from a binding or from code.
            thresholdEntry.IsToggledSwitch.IsToggled = (bool)newValue;
        }

        protected override void OnSuffixChanged(object newValue)
        {
            base.OnSuffixChanged(newValue);

            // After the base handling, the incoming value is written back to Suffix as a string.
            Suffix = (string) newValue;
        }

        private static void onTitleWidthRequestChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ToggleThresholdEntry;

            if (thresholdEntry == null) return;

            thresholdEntry.SwitchStackLayout.WidthRequest = (int)newValue; 
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only these four names change the formatted text. The label is set directly from
            // FormattedThreshold instead of through a binding, and other names are ignored.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "ParticleSensor":
                case "UnitOfMeasure":
                case "FormattedThreshold":
                case "Suffix":
                    ThresholdLabel.Text = ViewModel.FormattedThreshold;
                    break;
            }
        }
    }
}
