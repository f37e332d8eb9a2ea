/*
 * Holds one sensor threshold, made of a comparison word, a numeric value, and either a unit of
 * measure with a suffix or a sensor. It renders the threshold as a single text through
 * ISensorReadingFormatter. Each setter that feeds that text also raises PropertyChanged for
 * FormattedThreshold, so anything bound to it refreshes. EditCommand opens ThresholdPage on this
 * same instance, so edits made on that page show up here directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    public class ThresholdViewModel : BaseViewModel
    {
        private readonly ISensorReadingFormatter _sensorReadingFormatter;

        private string _comparisonType;
        private decimal _value;
        /// <summary>
        /// Used for formatting only while UnitOfMeasure is null.
        /// </summary>
        private ParticleSensor _particleSensor;
        private UnitOfMeasure? _unitOfMeasure;
        private string _suffix;

        public ParticleSensor ParticleSensor
        {
            get => _particleSensor;
            set
            {
                // Returning on an equal value prevents change notifications for both this property
                // and FormattedThreshold when nothing changed.
                if (_particleSensor == value)
                {
                    return;
                }

                _particleSensor = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FormattedThreshold));
            }
        }

        public UnitOfMeasure? UnitOfMeasure
        {
            get => _unitOfMeasure;
            set
            {
                if (_unitOfMeasure == value)
                {
                    return;
                }

                _unitOfMeasure = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FormattedThreshold));
            }
        }

        public string ComparisonType
        {
            get => _comparisonType;
            set
            {
                if (_comparisonType == value)
                {
                    return;
                }

                _comparisonType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FormattedThreshold));
            }
        }

        public decimal Value
        {
            get => _value;
            set
            {
                if (_value == value)
                {
                    return;
                }

                _value = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FormattedThreshold));
            }
        }

        public string Suffix
        {
            get => _suffix;
            set
            {
                if (_suffix == value)
                {
                    return;
                }

                _suffix = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FormattedThreshold));
            }
        }

        /// <summary>
        /// A new array is built on every read of this property.
        /// </summary>
        public IList<string> ComparisonTypes => new[] { "Above", "Below" };

        public string FormattedThreshold
        {
            // If ComparisonType is null, the concatenation treats it as empty, so the text starts
            // with a space.
            get { return ComparisonType + " " + getFormattedValue(); }
        }

        public ICommand EditCommand { get; }

        public ThresholdViewModel(ISensorReadingFormatter sensorReadingFormatter, INavigation navigation)
        {
            _sensorReadingFormatter = sensorReadingFormatter;
            // Passes this instance to the page rather than a copy.
            EditCommand = new AsyncCommand(async () =>
            {
                await navigation.PushAsync(new ThresholdPage(this));
            });
        }

        /// <summary>
        /// Picks the formatter overload. A set unit formats Value with that unit and Suffix;
        /// otherwise Value is formatted from ParticleSensor.
        /// </summary>
        private string getFormattedValue()
        {
            if (UnitOfMeasure != null)
            {
                return _sensorReadingFormatter.Format(Value, UnitOfMeasure.Value, Suffix);
            }
            return _sensorReadingFormatter.Format(Value, ParticleSensor);
        }
    }
}
