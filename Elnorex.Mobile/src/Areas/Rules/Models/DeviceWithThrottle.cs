/*
 * Holds one device's selection state and its per-rule input for a rule editor: a throttle
 * percentage, a dosing amount per gallon, or a building-automation value. Constructor flags, fixed
 * for the object's life, combine with ProductType and the device's type and interface to decide
 * which of those inputs can appear. The IsVisible properties then also require the device to be
 * selected. Setters raise change notifications for every dependent visibility property. The
 * numeric setters reject out-of-range input by alerting and restoring the previous value.
 */
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;

namespace Elnorex.Mobile.Areas.Rules.Models
{
    class DeviceWithThrottle : BaseViewModel
    {
        private readonly bool _hasNutrientModule;
        private readonly bool _inlineDosingDevice;
        private readonly bool _supportsMotorControlPositioning;
        private readonly bool _isOverride;
        private readonly IAlertHandler _alertHandler;
        private bool _isSelected;
        private ProductType _productType;
        private short? _throttle;
        private decimal? _millilitersPerGallon;
        private string _bacnetValue;
        private string _bacnetValueSuffix;
        private string _vendorProductName;

        public DeviceResponse Device { get; set; }

        /// <summary>
        /// All three value inputs depend on the product type, so each visibility is re-notified;
        /// the checkmark and override markers do not depend on it.
        /// </summary>
        public ProductType ProductType
        {
            get => _productType;

            set
            {
                _productType = value;

                OnPropertyChanged( nameof( ProductType ) );
                OnPropertyChanged( nameof( ThrottleIsVisible ) );
                OnPropertyChanged( nameof( MillilitersPerGallonIsVisible ) );
                OnPropertyChanged( nameof( BacnetValueIsVisible ) );
            }
        }

        public string VendorProductName
        {
            get => _vendorProductName;
            set
            {
                _vendorProductName = value;
                OnPropertyChanged( nameof( VendorProductName ) );
            }
        }

        public byte? DosingRatio { get; set; }

        public short? Throttle
        {
            get => _throttle;

            set
            {
                // Returning on an unchanged value avoids raising duplicate notifications.
                if ( _throttle == value )
                    return;

                var oldThrottle = _throttle;
                _throttle = value;
                // The typed value is published first; if it is rejected below, a second
                // notification publishes the restored value to the view.
                OnPropertyChanged( nameof( Throttle ) );

                // Only a non-null value up to 100 is kept: starting from 50, setting 120 or
                // clearing to null shows the alert and restores 50.
                if ( _throttle.HasValue && _throttle <= 100 )
                    return;

                // With no alert handler the value is still restored, only silently.
                _alertHandler?.DisplayAlert( Elnorex.Mobile.Resources.ErrorMessages.ThrottleTooLarge );

                _throttle = oldThrottle;
                OnPropertyChanged( nameof( Throttle ) );
            }
        }

        public decimal? MillilitersPerGallon
        {
            get => _millilitersPerGallon;

            set
            {
                if ( _millilitersPerGallon == value )
                    return;

                var oldMilliliters = _millilitersPerGallon;
                _millilitersPerGallon = value;
                OnPropertyChanged( nameof( MillilitersPerGallon ) );

                // Same rule as Throttle with a 500 limit: starting from 20.0, entering 650 or
                // clearing the field alerts and restores 20.0.
                if ( _millilitersPerGallon.HasValue && _millilitersPerGallon <= 500.0m )
                    return;

                _alertHandler?.DisplayAlert( Elnorex.Mobile.Resources.ErrorMessages.DosingRecipePartAmountTooLarge );

                _millilitersPerGallon = oldMilliliters;
                OnPropertyChanged( nameof( MillilitersPerGallon ) );
            }
        }

        public string BacnetValue
        {
            get => _bacnetValue;

            set
            {
                if ( _bacnetValue == value )
                    return;

                _bacnetValue = value;

                OnPropertyChanged( nameof( BacnetValue ) );
            }
        }

        public string BacnetValueSuffix
        {
            get => _bacnetValueSuffix;

            set
            {
                if ( _bacnetValueSuffix == value )
                    return;

                _bacnetValueSuffix = value;

                OnPropertyChanged( nameof( BacnetValueSuffix ) );
                OnPropertyChanged( nameof( BacnetValueIsVisible ) );
            }
        }

        public bool IsSelected
        {
            get => _isSelected;

            set
            {
                // Selection gates every IsVisible property, so all of them, including the
                // checkmark and override markers, are re-notified.
                _isSelected = value;

                OnPropertyChanged( nameof( IsSelected ) );
                OnPropertyChanged( nameof( ThrottleIsVisible ) );
                OnPropertyChanged( nameof( MillilitersPerGallonIsVisible ) );
                OnPropertyChanged( nameof( BacnetValueIsVisible ) );
                OnPropertyChanged( nameof( CheckmarkIsVisible ) );
                OnPropertyChanged( nameof( OverrideIsVisible ) );
            }
        }
        /// <summary>
        /// A selected device shows either a checkmark or an override marker, chosen by the
        /// isOverride constructor flag.
        /// </summary>
        public bool CheckmarkIsVisible => ( !_isOverride && IsSelected );
        public bool OverrideIsVisible => ( _isOverride && IsSelected );

        public bool ThrottleCanBeVisible
        {
            get
            {
                // Inline dosing devices never show a throttle; they take a per-gallon amount
                // instead, so at most one of the two inputs appears.
                if ( _inlineDosingDevice )
                    return false;

                // When no Device is assigned, the check falls back to Io3 over Ethernet.
                return ProductType.AllowsRuleThrottling( 
                    _hasNutrientModule, 
                    _supportsMotorControlPositioning, 
                    Device?.DeviceType ?? DeviceType.Io3, 
                    Device?.InterfaceType ?? InterfaceType.Ethernet );
            }
        }

        public bool ThrottleIsVisible => IsSelected && ThrottleCanBeVisible;

        public bool BacnetValueCanBeVisible => getBacnetValueCanBeVisible();

        public bool BacnetValueIsVisible => IsSelected && BacnetValueCanBeVisible;

        public bool MillilitersPerGallonCanBeVisible
        {
            get
            {
                // This is the exact opposite guard of ThrottleCanBeVisible, followed by the same
                // product-type check.
                if ( !_inlineDosingDevice )
                    return false;

                return ProductType.AllowsRuleThrottling( 
                    _hasNutrientModule, 
                    _supportsMotorControlPositioning, 
                    Device?.DeviceType ?? DeviceType.Io3, 
                    Device?.InterfaceType ?? InterfaceType.Ethernet);
            }
        }

        public bool MillilitersPerGallonIsVisible => IsSelected && MillilitersPerGallonCanBeVisible;

        /// <summary>
        /// True for Ethernet, and also when Device is null, because the null-conditional then
        /// compares null with null.
        /// </summary>
        public bool IsDefaultInterfaceType => ( Device?.InterfaceType == InterfaceType.Ethernet || Device?.InterfaceType == null );

        /// <summary>
        /// Override is offered only for devices that have no value input to fill in.
        /// </summary>
        public bool CanBeOverride => ( !ThrottleCanBeVisible && !BacnetValueCanBeVisible && !MillilitersPerGallonCanBeVisible );

        public DeviceWithThrottle( 
            bool hasNutrientModule, 
            bool inlineDosingDevice = false, 
            IAlertHandler alertHandler = null,
            bool supportsMotorControlPositioning = false,
            bool isOverride = false )
        {
            // These fields are readonly, so each instance's input layout is fixed at construction.
            _hasNutrientModule = hasNutrientModule;
            _inlineDosingDevice = inlineDosingDevice;
            _supportsMotorControlPositioning = supportsMotorControlPositioning;
            _isOverride = isOverride;
            _alertHandler = alertHandler;
        }

        public override string ToString()
        {
            // Returns empty when no Device is assigned, so a list never displays null.
            return Device?.ToString() ?? string.Empty;
        }

        // Helpers

        private bool getBacnetValueCanBeVisible()
        {
            // Lights need a non-empty value suffix, while irrigation and aeration need the default
            // interface: a Light with an empty suffix gives false, and Aeration over Ethernet
            // gives true whatever its suffix.
            return ( ProductType == ProductType.Light && string.IsNullOrEmpty( BacnetValueSuffix ) == false ) ||
                    ( 
                        ( ProductType == ProductType.Irrigation || ProductType == ProductType.Aeration ) && 
                        IsDefaultInterfaceType 
                    );
        }
    }
}
