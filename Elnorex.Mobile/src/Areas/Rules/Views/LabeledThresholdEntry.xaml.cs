/*
 * Keeps a label's text in step with the inherited view model's formatted threshold, and rewrites
 * it whenever the sensor, unit, suffix or formatted value changes.
 */
using System.ComponentModel;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    public partial class LabeledThresholdEntry : ThresholdEntry
    {
        public LabeledThresholdEntry()
        {
            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;
            InitializeComponent();

            // The stack layout's children bind to the inherited view model, not to this control's
            // own binding context.
            MainStackLayout.BindingContext = ViewModel;
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // Each of these four changes can alter the shown value, so each one rereads
                // FormattedThreshold.
                case nameof(ViewModel.ParticleSensor):
                case nameof(ViewModel.UnitOfMeasure):
                case nameof(ViewModel.FormattedThreshold):
                case nameof(ViewModel.Suffix):
                    ThresholdLabel.Text = ViewModel.FormattedThreshold;
                    break;
            }
        }
    }
}
