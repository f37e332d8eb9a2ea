using System;
using System.Text.RegularExpressions;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The families of device roles that rules, throttling and the device pages ask about, and the
    /// names the device type pickers show.
    /// </summary>
    public static class DeviceTypeExtensions
    {
        public static bool IsCo2(this DeviceType deviceType)
            => deviceType == DeviceType.Co2Burner || deviceType == DeviceType.Co2Regulator;

        /// <summary>
        /// Lights dimmed by a signal rather than switched: the analog (0-10 V) and PWM lights and
        /// the intensity, shift and spectrum channels of lighting controllers.
        /// </summary>
        public static bool IsAnalogLighting(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.LightAnalog:
                case DeviceType.LightPwm:
                case DeviceType.LightAnalogHps:
                case DeviceType.LightAnalogCmh:
                case DeviceType.LightAnalogLed:
                    return true;
                default:
                    return deviceType >= DeviceType.LightWhiteIntensity && deviceType <= DeviceType.LightWarmIntensity;
            }
        }

        public static bool IsLight(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Light:
                case DeviceType.GrowLight:
                case DeviceType.SupplementalLight:
                case DeviceType.TopLighting:
                case DeviceType.SideLighting:
                case DeviceType.InterLighting:
                case DeviceType.GrowLight30W:
                case DeviceType.GrowLight40W:
                case DeviceType.GrowLight80W:
                case DeviceType.GrowLight90W:
                case DeviceType.GrowLight110W:
                case DeviceType.GrowLight120W:
                case DeviceType.GrowLight150W:
                case DeviceType.GrowLight160W:
                case DeviceType.GrowLight440W:
                case DeviceType.GrowLight480W:
                case DeviceType.GrowLight680W:
                case DeviceType.GrowLight780W:
                case DeviceType.BloomLight30W:
                case DeviceType.BloomLight80W:
                    return true;
                default:
                    return deviceType.IsAnalogLighting();
            }
        }

        public static bool IsMotor(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.MotorVents:
                case DeviceType.ThermalScreen:
                case DeviceType.ShadingScreen:
                case DeviceType.Motor:
                case DeviceType.MotorControl:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsIrrigation(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Irrigation:
                case DeviceType.Valve:
                case DeviceType.ExclusiveValve:
                case DeviceType.SmartValve:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Devices that deliver nutrient solution, so a rule may give them a dosing recipe.
        /// </summary>
        public static bool AllowsRuleDosingRecipe(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Irrigation:
                case DeviceType.DosingPumpInline:
                case DeviceType.BatchTank:
                case DeviceType.InlineDosing:
                case DeviceType.DosingPumpInlineModule:
                    return true;
                default:
                    return false;
            }
        }

        public static string ToDescription(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Co2Burner:
                    return "CO₂ Burner";
                case DeviceType.Co2Regulator:
                    return "CO₂ Regulator";
                case DeviceType.LightPwm:
                    return "Light (PWM)";
                case DeviceType.LightAnalogHps:
                    return "Light Analog (HPS)";
                case DeviceType.LightAnalogCmh:
                    return "Light Analog (CMH)";
                case DeviceType.LightAnalogLed:
                    return "Light Analog (LED)";
                default:
                    // The other names read as their words: ReservoirChiller is "Reservoir Chiller".
                    return Regex.Replace(deviceType.ToString(), "(?<=[a-z])(?=[A-Z0-9])", " ");
            }
        }

        public static DeviceType GetFromDescription(string description)
        {
            foreach (DeviceType deviceType in Enum.GetValues(typeof(DeviceType)))
            {
                if (deviceType.ToDescription() == description)
                {
                    return deviceType;
                }
            }
            return DeviceType.None;
        }
    }
}
