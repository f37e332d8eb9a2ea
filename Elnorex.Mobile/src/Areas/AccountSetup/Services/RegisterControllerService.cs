/*
 * Registers a controller with the cloud API and then finds the matching controller record.
 * RegisterController first posts the product registration, then asks the controller to run
 * "updateConfig", then reloads the controller list. It returns the controller whose Id equals the
 * room id, if there is one; otherwise it returns the result of a serial-number match.
 * GetMatchingController is public and static, and IsControllerRegistered reuses it to answer
 * whether a serial is already known.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Exceptions;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;

namespace Elnorex.Mobile.Areas.AccountSetup.Services
{
    public interface IRegisterControllerService
    {
        Task<ControllerResponse> RegisterController(string serialNumber, string deviceName, 
                                                    bool ignoreUpdateConfigError = false, 
                                                    Guid? roomId = null,
                                                    string newRoomName = null);
        Task<bool> IsControllerRegistered(string serialNumber);
    }

    public class RegisterControllerService : IRegisterControllerService
    {
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;

        public RegisterControllerService(ICloudApiClient cloudApiClient, IAlertHandler alertHandler)
        {
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
        }

        /// <summary>
        /// Registration failures surface as ControllerRegistrationException thrown by
        /// registerDevice, and in that case updateConfig is never attempted. An updateConfig
        /// failure does not stop the method; the controller lookup still runs afterwards.
        /// </summary>
        public async Task<ControllerResponse> RegisterController(string serialNumber, string deviceName, 
                                                                 bool ignoreUpdateConfigError = false, 
                                                                 Guid? roomId = null,  
                                                                 string newRoomName = null)
        {
            // Register the device
            await registerDevice(serialNumber, deviceName, roomId, newRoomName);

            // Trigger the update in the controller (so the name change can take place).
            // Sending an argument is optional, so set it to null.
            try
            {
                await _cloudApiClient.PostControllerFunctionCall(serialNumber, "updateConfig", arguments: null);
            }
            catch (Exception exception)
            {
                // When the caller passes true, the updateConfig exception is swallowed without any
                // alert.
                if (!ignoreUpdateConfigError)
                {
                    await _alertHandler.DisplayAlert(exception, 
                                                     "Error updating controller, please reset the controller manually");
                }
            }

            var controllers = await _cloudApiClient.GetControllers();

            if (roomId.HasValue)
            {
                // The supplied room id is compared against each controller's Id. On a hit, that
                // record is returned without any serial matching.
                var existingRoomController = controllers?.Where(c => c.Id == roomId.Value)
                                                         ?.FirstOrDefault();
                
                if (existingRoomController != null)
                {
                    return existingRoomController;
                }
            }

            // Gives null when none of the three match rules finds a controller.
            return GetMatchingController(serialNumber, controllers.ToArray());
        }

        /// <summary>
        /// Fetches the full controller list on every call. The answer is true only if one of the
        /// GetMatchingController rules succeeds.
        /// </summary>
        public async Task<bool> IsControllerRegistered(string serialNumber)
        {
            var controllers = await _cloudApiClient.GetControllers();
            return GetMatchingController(serialNumber, controllers.ToArray()) != null;
        }

        /// <summary>
        /// Tries three passes in priority order, all case-insensitive: an exact match on device
        /// ids, then an exact match on edge device ids, then any device id that contains the
        /// serial. Each pass takes the first hit in collection order. Example: serial "abc12"
        /// misses an id "XYZ-ABC12" in the first pass but matches it in the third.
        /// </summary>
        public static ControllerResponse GetMatchingController(string serialNumber, 
                                                               System.Collections.Generic.ICollection<ControllerResponse> controllers)
        {
            // Sometimes the serial number we have will not show up within the list of devices
            // (e.g. with an MKR1010, the serial that is broadcast is different to the serial seen on the cloud).
            // It is more likely that the number at the end of the serial is correct, so check for this.
            
            var controller = controllers.Where(c => c.GetDeviceIds().Any(id => string.Equals(serialNumber, id, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
            if (controller != null) return controller;

            controller = controllers.Where(c => c.GetEdgeDeviceIds().Any(id => string.Equals(serialNumber, id, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
            if (controller != null) return controller;

            // Substring fallback, which lets a short broadcast serial match a longer cloud id.
            controller = controllers.Where(c => c.GetDeviceIds().Any(id => id.IndexOf(serialNumber, StringComparison.OrdinalIgnoreCase) >= 0)).FirstOrDefault();
            if (controller != null) return controller;
            
            return null;
        }

        /// <summary>
        /// NewRoomName is sent only when roomId is null, so an existing room takes precedence over
        /// creating a new one. Any exception is wrapped so callers can tell a registration failure
        /// apart from later errors.
        /// </summary>
        private async Task registerDevice(string serialNumber, string deviceName, 
                                          Guid? roomId = null, string newRoomName = null)
        {
            try
            {
                await _cloudApiClient.PostProductRegistration(new ProductRegistration 
                {
                    SerialNumber = serialNumber,
                    Name = deviceName,
                    RoomId = roomId,
                    NewRoomName = roomId.HasValue ? null : newRoomName
                });
            }
            catch (Exception exception)
            {
                throw new ControllerRegistrationException(exception);
            }
        }
    }
}
