/*
 * Converts DeviceType values to and from readable words and sorts them into groups of devices.
 * ToDescription splits a member's name where a new word starts, and GetFromDescription reverses it
 * by trying every member, so a description finds its type only when no two members give the same
 * words. The group checks are case tables; IsLight falls back to IsAnalogLighting and
 * AllowsRuleDosingRecipe builds on IsIrrigation, so a member added to the inner group also joins
 * the outer one.
 */
using System;
using System.Text;

namespace Elnorex.Models.Operational
{
    public static class DeviceTypeExtensions
    {
        /// <summary>
        /// The member name in words: "ReservoirChiller" reads "Reservoir Chiller", "Co2Burner" "Co2 Burner".
        /// </summary>
        public static string ToDescription(this DeviceType deviceType)
        {
            // For a value with no named member, Enum.ToString gives its number, which has no
            // capitals and comes back unchanged.
            var name = deviceType.ToString();
            var description = new StringBuilder();

            for (int i = 0; i < name.Length; i++)
            {
                // A capital starts a word after a lowercase letter, or after a digit when a
                // lowercase letter follows it. Tracing "Co2Burner": 'B' follows '2' and precedes
                // 'u', so "Co2 Burner"; in "GrowLight30W" the final 'W' follows '0' but ends the
                // name, so "Grow Light30W".
                bool startsWord = i > 0 && char.IsUpper(name[i])
                    && (char.IsLower(name[i - 1]) || (char.IsDigit(name[i - 1]) && i + 1 < name.Length && char.IsLower(name[i + 1])));
                if (startsWord)
                {
                    description.Append(' ');
                }
                description.Append(name[i]);
            }

            return description.ToString();
        }

        public static DeviceType GetFromDescription(this string description)
        {
            // Scans every member and builds each description on every call; the match is exact and
            // case-sensitive, and the first match wins.
            foreach (DeviceType deviceType in Enum.GetValues(typeof(DeviceType)))
            {
                if (deviceType.ToDescription() == description)
                {
                    return deviceType;
                }
            }

            // An unmatched or null description gives None rather than an error.
            return DeviceType.None;
        }

        /// <summary>
        /// Lights dimmed by an analog (0-10 V) output, which have minimum and inactive lighting voltages.
        /// </summary>
        public static bool IsAnalogLighting(this DeviceType deviceType)
        {
            // Only the four analog light types match; any other value falls out of the switch to
            // false.
            switch (deviceType)
            {
                case DeviceType.LightAnalog:
                case DeviceType.LightAnalogHps:
                case DeviceType.LightAnalogCmh:
                case DeviceType.LightAnalogLed:
                    return true;
            }
            return false;
        }

        public static bool IsLight(this DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Light:
                case DeviceType.LightPwm:
                case DeviceType.LightSpectrum:
                case DeviceType.LightWhiteIntensity:
                case DeviceType.LightWhiteShift:
                case DeviceType.LightRedIntensity:
                case DeviceType.LightRedShift:
                case DeviceType.LightDeepRedIntensity:
                case DeviceType.LightFarRedIntensity:
                case DeviceType.LightUltravioletIntensity:
                case DeviceType.LightBlueIntensity:
                case DeviceType.LightGreenIntensity:
                case DeviceType.LightCoolIntensity:
                case DeviceType.LightWarmIntensity:
                case DeviceType.GrowLight:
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
                case DeviceType.TopLighting:
                case DeviceType.SideLighting:
                case DeviceType.InterLighting:
                case DeviceType.SupplementalLight:
                    return true;
            }
            // The analog lights are not listed above, so this fallback is what makes them count as
            // lights.
            return deviceType.IsAnalogLighting();
        }

        public static bool IsCo2(this DeviceType deviceType)
        {
            return deviceType == DeviceType.Co2Burner || deviceType == DeviceType.Co2Regulator;
        }

        /// <summary>
        /// Devices that water the plants: irrigation pumps and valves.
        /// </summary>
        public static bool IsIrrigation(this DeviceType deviceType)
        {
            // All three members counted as irrigation also qualify for rule dosing below.
            return deviceType == DeviceType.Irrigation || deviceType == DeviceType.Valve || deviceType == DeviceType.ExclusiveValve;
        }

        /// <summary>
        /// Devices a motor control opens and closes (vents and screens).
        /// </summary>
        public static bool IsMotor(this DeviceType deviceType)
        {
            // Vents, thermal and shading screens and both plain motor types; any other value gives
            // false.
            switch (deviceType)
            {
                case DeviceType.MotorVents:
                case DeviceType.ThermalScreen:
                case DeviceType.ShadingScreen:
                case DeviceType.Motor:
                case DeviceType.MotorControl:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Devices whose water a rule can dose with a recipe on its way: irrigation, reservoir fill and batch tank.
        /// </summary>
        public static bool AllowsRuleDosingRecipe(this DeviceType deviceType)
        {
            // Five types qualify in all: the three irrigation types, reservoir fill and batch
            // tank.
            return deviceType.IsIrrigation() || deviceType == DeviceType.ReservoirFill || deviceType == DeviceType.BatchTank;
        }
    }
}
