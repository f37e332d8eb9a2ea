/*
 * Which device types a module's output may be set to: fixed outputs (chiller and pump relays,
 * single-purpose modules) have their one type; dosing pump and motor control modules their own
 * kinds; other relays the general on/off kinds, analog kinds on slider outputs, the light channel
 * kinds on lighting controllers, and the nutrient kinds where the controller doses.
 */
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Operational;

namespace Elnorex.Services
{
    public class DeviceTypeService : IDeviceTypeService
    {
        /// <summary>
        /// The base list for general relay outputs, copied for each call below and never changed
        /// itself.
        /// </summary>
        private static readonly DeviceType[] _onOffTypes =
        {
            DeviceType.Light, DeviceType.Fan, DeviceType.ExhaustFan, DeviceType.Heater, DeviceType.AirConditioner,
            DeviceType.Humidifier, DeviceType.Dehumidifier, DeviceType.Co2Burner, DeviceType.Co2Regulator,
            DeviceType.Irrigation, DeviceType.Valve, DeviceType.ExclusiveValve, DeviceType.PadPump,
            DeviceType.ThermalScreen, DeviceType.ShadingScreen, DeviceType.NotInUse
        };

        /// <summary>
        /// Added for slider outputs and for lighting controllers alike, so both cases can add it
        /// twice.
        /// </summary>
        private static readonly DeviceType[] _analogTypes =
        {
            DeviceType.LightAnalog, DeviceType.LightAnalogHps, DeviceType.LightAnalogCmh, DeviceType.LightAnalogLed
        };

        private static readonly DeviceType[] _lightChannelTypes =
        {
            DeviceType.LightPwm, DeviceType.LightSpectrum, DeviceType.LightWhiteIntensity, DeviceType.LightWhiteShift,
            DeviceType.LightRedIntensity, DeviceType.LightRedShift, DeviceType.LightDeepRedIntensity, DeviceType.LightFarRedIntensity,
            DeviceType.LightUltravioletIntensity, DeviceType.LightBlueIntensity, DeviceType.LightGreenIntensity,
            DeviceType.LightCoolIntensity, DeviceType.LightWarmIntensity
        };

        /// <summary>
        /// Checks run in order and the first match returns. A shared output gets nothing even if it
        /// is a chiller, and the particle device wins over any product type check.
        /// </summary>
        public IEnumerable<DeviceType> GetTypesForDevice(ProductType productType, bool hasNutrientModule = false, bool inlineDosingEnabled = false,
            ParticleDevice particleDevice = ParticleDevice.None, InterfaceType interfaceType = InterfaceType.Default, string vendorName = null, bool isShared = false)
        {
            // a shared device's type is set on the controller that owns it
            if (isShared)
            {
                return Enumerable.Empty<DeviceType>();
            }

            // A reservoir chiller or pump output gets only its own type, whatever module it is on.
            switch (particleDevice)
            {
                case ParticleDevice.ReservoirChiller:
                    return new[] { DeviceType.ReservoirChiller };
                case ParticleDevice.ReservoirPump:
                    return new[] { DeviceType.ReservoirPump };
            }

            if (productType.IsDosingPump())
            {
                // IsFixedDevice, given inline dosing and the particle device, decides between a
                // dosing pump fixed to DosingPump and one that may also be set inline or not in
                // use.
                return productType.IsFixedDevice(inlineDosingEnabled, particleDevice)
                    ? new[] { DeviceType.DosingPump }
                    : new[] { DeviceType.DosingPump, DeviceType.DosingPumpInline, DeviceType.NotInUse };
            }

            if (productType.IsFixedDevice(inlineDosingEnabled, particleDevice))
            {
                // Among fixed products only PowerLinkDehumidifier gets Dehumidifier, and every
                // other fixed product gets Light.
                return new[] { productType == ProductType.PowerLinkDehumidifier ? DeviceType.Dehumidifier : DeviceType.Light };
            }

            // Motor control modules get vent and screen types plus NotInUse and skip the relay
            // list entirely.
            if (productType.HasMotorControlDevices())
            {
                return new[] { DeviceType.MotorVents, DeviceType.ThermalScreen, DeviceType.ShadingScreen, DeviceType.NotInUse };
            }

            // A new list is built from the static array, so adding to it leaves the shared field
            // unchanged for later calls.
            var types = new List<DeviceType>(_onOffTypes);

            if (hasNutrientModule)
            {
                types.AddRange(new[] { DeviceType.ReservoirFill, DeviceType.ReservoirDrain, DeviceType.BatchTank });
            }

            if (inlineDosingEnabled)
            {
                types.Add(DeviceType.DosingPumpInline);
            }

            // Any of the three slider interfaces adds the analog light types and motor vents. For
            // example, a ZeroToTenVoltSlider relay on a lighting controller gets the on/off,
            // analog and channel types.
            if (interfaceType == InterfaceType.PercentageSlider || interfaceType == InterfaceType.FourToTwentyMilliampSlider || interfaceType == InterfaceType.ZeroToTenVoltSlider)
            {
                types.AddRange(_analogTypes);
                types.Add(DeviceType.MotorVents);
            }

            // When the output is also a slider, the analog types are added here a second time.
            if (productType.IsLightingController())
            {
                types.AddRange(_analogTypes);
                types.AddRange(_lightChannelTypes);
            }

            // Distinct removes the repeated analog types and keeps first occurrences in order:
            // on/off, nutrient, inline, analog, vents, then channels.
            return types.Distinct().ToArray();
        }
    }
}
