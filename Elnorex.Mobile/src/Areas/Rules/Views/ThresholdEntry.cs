/*
 * Keeps a ThresholdViewModel in sync with five bindable properties that a hosting page binds to.
 * When the host sets a property, its static change callback finds the owning control and pushes
 * the new value into the view model. When the user edits the comparison or the value inside the
 * view model, viewModel_OnPropertyChanged writes it back to the matching bindable property. The
 * two-way bindings then carry that edit out to the host.
 */
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Models.Operational;
using System.ComponentModel;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.Views
{
    public class ThresholdEntry : ContentView
    {
        /// <summary>
        /// OneWay, so the sensor only flows in from the host. The cast makes the default an enum
        /// value of the declared return type rather than a boxed int.
        /// </summary>
        public static BindableProperty ParticleSensorProperty = BindableProperty.Create(propertyName: "ParticleSensor", returnType: typeof(ParticleSensor), declaringType: typeof(LabeledThresholdEntry), defaultValue: (ParticleSensor)0, defaultBindingMode: BindingMode.OneWay, propertyChanged: onParticleSensorChanged);
        /// <summary>
        /// Nullable, and null by default, so no unit is applied until the host supplies one.
        /// </summary>
        public static BindableProperty UnitOfMeasureProperty = BindableProperty.Create(propertyName: "UnitOfMeasure", returnType: typeof(UnitOfMeasure?), declaringType: typeof(LabeledThresholdEntry), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: onUnitOfMeasureChanged);
        /// <summary>
        /// TwoWay because a comparison chosen in the view model is copied back here and must reach
        /// the host's binding.
        /// </summary>
        public static BindableProperty ComparisonTypeProperty = BindableProperty.Create(propertyName: "ComparisonType", returnType: typeof(string), declaringType: typeof(LabeledThresholdEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: onComparisonTypeChanged);
        /// <summary>
        /// The default is cast to decimal so its boxed type matches returnType.
        /// </summary>
        public static BindableProperty ValueProperty = BindableProperty.Create(propertyName: "Value", returnType: typeof(decimal), declaringType: typeof(LabeledThresholdEntry), defaultValue: (decimal)0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: onValueChanged);
        /// <summary>
        /// Although TwoWay, Suffix is only ever pushed into the view model.
        /// viewModel_OnPropertyChanged never copies it back.
        /// </summary>
        public static BindableProperty SuffixProperty = BindableProperty.Create(propertyName: "Suffix", returnType: typeof(string), declaringType: typeof(LabeledThresholdEntry), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: onSuffixChanged);

        /// <summary>
        /// Created once in the constructor and never replaced. The change callbacks below rely on
        /// it being non-null.
        /// </summary>
        public ThresholdViewModel ViewModel { get; }

        public ParticleSensor ParticleSensor
        {
            get { return (ParticleSensor)GetValue(ParticleSensorProperty); }
            set { SetValue(ParticleSensorProperty, value); }
        }

        public UnitOfMeasure? UnitOfMeasure
        {
            get { return (UnitOfMeasure?)GetValue(UnitOfMeasureProperty); }
            set { SetValue(UnitOfMeasureProperty, value); }
        }

        public string ComparisonType
        {
            get { return (string)GetValue(ComparisonTypeProperty); }
            set { SetValue(ComparisonTypeProperty, value); }
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Suffix
        {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }

        public ThresholdEntry()
        {
            // The view model formats readings through a SensorReadingFormatter that wraps
            // App.SensorReadingConverter.
            ViewModel = new ThresholdViewModel(new Elnorex.Services.SensorReadingFormatter(App.SensorReadingConverter), Navigation);
            // Without this subscription, edits made in the view model would never update the
            // bindable properties or the host.
            ViewModel.PropertyChanged += viewModel_OnPropertyChanged;
        }

        private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only ComparisonType and Value are mirrored outward. Every other view model property
            // change is ignored.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(ViewModel.ComparisonType):
                    ComparisonType = ViewModel.ComparisonType;
                    break;
                case nameof(ViewModel.Value):
                    Value = ViewModel.Value;
                    break;
                default:
                    break;
            }
        }

        private static void onComparisonTypeChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // The callback receives a plain BindableObject. Any object that is not a
            // ThresholdEntry is skipped instead of throwing.
            var thresholdEntry = bindableObject as ThresholdEntry;
            if (thresholdEntry == null)
            {
                return;
            }

            thresholdEntry.ViewModel.ComparisonType = (string)newValue;
        }

        private static void onParticleSensorChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ThresholdEntry;
            if (thresholdEntry == null)
            {
                return;
            }

            thresholdEntry.ViewModel.ParticleSensor = (ParticleSensor)newValue;
        }

        private static void onUnitOfMeasureChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ThresholdEntry;
            if (thresholdEntry == null)
            {
                return;
            }

            thresholdEntry.ViewModel.UnitOfMeasure = (UnitOfMeasure?)newValue;
        }

        /// <summary>
        /// Virtual, so a derived control can change how a new suffix is applied. Suffix is the only
        /// property whose callback routes through an overridable method.
        /// </summary>
        protected virtual void OnSuffixChanged(object newValue)
        {
            ViewModel.Suffix = (string)newValue;
        }

        private static void onSuffixChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ThresholdEntry;
            if (thresholdEntry == null)
            {
                return;
            }

            thresholdEntry.OnSuffixChanged(newValue);
        }

        private static void onValueChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            var thresholdEntry = bindableObject as ThresholdEntry;
            if (thresholdEntry == null)
            {
                return;
            }

            // Unboxing is safe because the property's returnType is decimal. For example, a host
            // setting 12.5m makes ViewModel.Value 12.5.
            thresholdEntry.ViewModel.Value = (decimal)newValue;
        }
    }
}
