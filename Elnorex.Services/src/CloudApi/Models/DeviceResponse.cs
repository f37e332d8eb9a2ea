/*
 * Carries one device's settings as plain settable properties. Only Name raises PropertyChanged, so
 * bound views see renames but not changes to other fields. Supported device types are stored as
 * raw bytes and converted to DeviceType values on request.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Elnorex.Services.Annotations;

namespace Elnorex.Services.CloudApi.Models
{
    public class DeviceResponse : INotifyPropertyChanged
    {
        private string _name;
        public Guid Guid { get; set; }
        public ParticleDevice ParticleDevice { get; set; }
        public DeviceType DeviceType { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                // Assigning the current value returns early, so an unchanged name fires no event.
                // The string comparison is ordinal and case-sensitive.
                if (value == _name) return;
                _name = value;
                // CallerMemberName supplies "Name" here, so listeners receive that property name.
                OnPropertyChanged();
            }
        }

        public byte? DosingRatio { get; set; }
        public decimal? MaxGallonsPerHour { get; set; }
        public bool IsShared { get; set; }
        public DataPointMetric? DataPointMetric { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public UnitOfMeasure? ConvertedUnitOfMeasure { get; set; }
        public string BacnetValueSuffix { get; set; }
        public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }
        public byte? HeAndersonDialPosition { get; set; }
        public Guid? SourceSensorId { get; set; }
        public TimeSpan? SourceSensorUpdateFrequency { get; set; }
        public InterfaceType InterfaceType { get; set; }
        /// <summary>
        /// Raw byte codes; GetAvailableDeviceTypes gives them as typed values.
        /// </summary>
        public IEnumerable<byte> AvailableDeviceTypes { get; set; }
        public SolutionType SolutionType { get; set; }
        public decimal? MinimumLightingVoltage { get; set; }
        public decimal? InactiveLightingVoltage { get; set; }
        public int SortId { get; set; }

        /// <summary>
        /// Each byte is cast directly, so 3 becomes (DeviceType)3 whether or not a member has that
        /// value; a null sequence yields an empty array.
        /// </summary>
        public DeviceType[] GetAvailableDeviceTypes() => AvailableDeviceTypes?.Select(t => (DeviceType) t).ToArray() ?? new DeviceType[0];

        /// <summary>
        /// Returns null when Name was never set.
        /// </summary>
        public override string ToString() => Name;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
