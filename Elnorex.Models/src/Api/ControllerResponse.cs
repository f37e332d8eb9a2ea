/*
 * Holds a controller record from the service, with a list of linked metadata entries for its
 * sub-devices. Every lookup method passes that list and this record's own identifier to static
 * helpers on ControllerMetadataResponse. Two of them fall back to this record's own identifiers
 * when the helper finds nothing. Only Name raises PropertyChanged; all other properties are plain
 * auto-properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ControllerResponse : INotifyPropertyChanged
    {
        private string _name;

        /// <summary>
        /// Starts the metadata list empty so a freshly built instance hands the helpers a list
        /// rather than null; a later assignment can still replace it.
        /// </summary>
        public ControllerResponse()
        {
            ControllerMetadata = new List<ControllerMetadataResponse>();
        }

        public Guid Id { get; set; }

        public Guid OrganizationId { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                // Skips the event when the value is unchanged, so listeners hear nothing for
                // repeated identical assignments.
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();
            }
        }

        public string DeviceId { get; set; }

        public string EdgeDeviceId { get; set; }

        public ProductType ProductType { get; set; }

        public bool IsNorrorex { get; set; }

        public bool IsTrolmaster { get; set; }

        public string GroupName { get; set; }

        public string TimeZoneId { get; set; }

        public bool EnableInlineDosing { get; set; }

        public bool EnableMotorControls { get; set; }

        public int? FirmwareVersion { get; set; }

        public string UserName { get; set; }

        public bool IsReadOnly { get; set; }

        public bool HasPaidSubscription { get; set; }

        public bool ShowProSupportNumber { get; set; }

        public bool EnableHighFrequencyJournalData { get; set; }

        public UIFeature UIFeatures { get; set; }

        public Guid? DefaultDashboardId { get; set; }

        public bool SupportsCropSteering { get; set; }

        public bool EnableCropSteeringRecipes { get; set; }

        public bool SupportsStreaming { get; set; }

        public bool ConvertedToRoom { get; set; }

        public bool EnableRooms { get; set; }

        public bool IsRoom { get; set; }

        public String[] GetDeviceIds()
        {
            return ControllerMetadataResponse.GetDeviceIds(ControllerMetadata, DeviceId);
        }

        public String[] GetEdgeDeviceIds()
        {
            return ControllerMetadataResponse.GetEdgeDeviceIds(ControllerMetadata, EdgeDeviceId);
        }

        public Guid[] GetControllerIds()
        {
            return ControllerMetadataResponse.GetControllerIds(ControllerMetadata, Id);
        }

        public String GetControllerDeviceId(Guid? controllerId)
        {
            var deviceId = ControllerMetadataResponse.GetControllerDeviceId(ControllerMetadata, controllerId);
            // Falls back to DeviceId only when the metadata lookup returned null and the requested
            // id is non-null, non-empty and equal to Id; for example, asking for Id with no
            // matching metadata returns DeviceId, while Guid.Empty yields null.
            if (deviceId == null && controllerId != null && controllerId != Guid.Empty && Id == controllerId)
            {
                deviceId = DeviceId;
            }
            return deviceId;
        }

        public Guid? GetControllerId(String deviceId)
        {
            var controllerId = ControllerMetadataResponse.GetControllerId(ControllerMetadata, deviceId);
            // A non-blank deviceId equal to DeviceId (case-sensitive) maps back to Id, but only
            // when the metadata gave no answer.
            if (controllerId == null && !string.IsNullOrWhiteSpace(deviceId) && DeviceId == deviceId)
            {
                controllerId = Id;
            }
            return controllerId;
        }

        public bool HasDeviceId(string deviceId)
        {            
            // Ignores case, so "ABC" and "abc" both count as present, whereas GetControllerId
            // compares DeviceId exactly.
            return GetDeviceIds().Any(d => String.Equals(d, deviceId, StringComparison.OrdinalIgnoreCase));
        }

        public bool HasControllerId(Guid controllerId)
        {            
            return GetControllerIds().Any(id => id == controllerId);
        }

        public List<ControllerMetadataResponse> ControllerMetadata { get; set; }
        public bool RequiresSubscriptionUpgrade { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the name, so the Name setter reports "Name"; with no
            // listener attached the call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
