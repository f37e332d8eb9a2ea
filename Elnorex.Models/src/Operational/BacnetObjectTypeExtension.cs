/*
 * Maps the BacnetObjectType enum to and from text names of the form kind_instance, such as
 * analog-value_12, and classifies types as inputs or outputs. ToBacnetString builds the name, and
 * ParseObjectName and ParseObjectInstance each split it back on the underscore, one for the type
 * and one for the number, so both must be called on the same string to recover both parts.
 * Classification leans on enum member names, so renaming a member can change its result.
 */
namespace Elnorex.Models.Operational
{
    public static class BacnetObjectTypeExtension
    {
        /// <summary>
        /// PulseConverter and Virtual count as inputs even though their names lack "Input".
        /// </summary>
        public static bool IsInput(this BacnetObjectType bacnetObjectType)
        {
            switch (bacnetObjectType)
            {
                case BacnetObjectType.PulseConverter:
                case BacnetObjectType.Virtual:
                    return true;
            }

            // This is a case-sensitive match on the member name: Binary_Input and MultiState_Input
            // pass, but Analog_Value does not.
            return bacnetObjectType.ToString().Contains("Input");
        }

        public static bool IsOutput(this BacnetObjectType bacnetObjectType)
        {
            // Only names containing "Output" qualify, so Virtual and PulseConverter are inputs but
            // never outputs.
            return bacnetObjectType.ToString().Contains("Output");
        }

        /// <summary>
        /// Convert a BACnet object type to its interface name.
        /// </summary>
        /// <param name="bacnetObjectType">BACnet object type.</param>
        /// <param name="instance">BACnet object instance.</param>
        /// <returns>BACnet interface name.</returns>
        public static string ToBacnetString(this BacnetObjectType bacnetObjectType, uint instance)
        {
            switch (bacnetObjectType)
            {
                case BacnetObjectType.Binary_Value:
                    return $"binary-value_{instance}";
                case BacnetObjectType.Binary_Output:
                    return $"binary-output_{instance}";
                case BacnetObjectType.Binary_Input:
                    return $"binary-input_{instance}";
                case BacnetObjectType.Analog_Input:
                    return $"analog-input_{instance}";
                case BacnetObjectType.Analog_Output:
                    return $"analog-output_{instance}";
                case BacnetObjectType.Analog_Value:
                    return $"analog-value_{instance}";
                case BacnetObjectType.Multistate_Value:
                    return $"multistate-value_{instance}";
                case BacnetObjectType.MultiState_Output:
                    return $"multistate-output_{instance}";
                case BacnetObjectType.MultiState_Input:
                    return $"multistate-input_{instance}";
                case BacnetObjectType.PulseConverter:
                    return $"pulse-converter_{instance}";
                case BacnetObjectType.Virtual:
                    // Instance 0 gives the bare "virtual", which ParseObjectName matches before
                    // splitting; ParseObjectInstance then yields 0 because there is no underscore.
                    return instance > 0 ? $"virtual_{instance}" : "virtual";

                default:
                    // Any other type yields "None", which has no underscore and so parses back to
                    // None and instance 0.
                    return "None";
            }
        }

        public static BacnetObjectType ParseObjectName(string name)
        {
            if (name == null)
            {
                return BacnetObjectType.None;
            }

            if (name == "virtual")
            {
                return BacnetObjectType.Virtual;
            }

            var split = name.Split('_');

            // Rejects names with no underscore or with more than one, e.g. "analog-value_1_2"; the
            // number part is not checked here.
            if (split.Length != 2)
            {
                return BacnetObjectType.None;
            }

            switch (split[0])
            {
                case "binary-value":
                    return BacnetObjectType.Binary_Value;
                case "binary-output":
                    return BacnetObjectType.Binary_Output;
                case "binary-input":
                    return BacnetObjectType.Binary_Input;
                case "analog-input":
                    return BacnetObjectType.Analog_Input;
                case "analog-output":
                    return BacnetObjectType.Analog_Output;
                case "analog-value":
                    return BacnetObjectType.Analog_Value;
                case "multistate-value":
                    return BacnetObjectType.Multistate_Value;
                case "multistate-output":
                    return BacnetObjectType.MultiState_Output;
                case "multistate-input":
                    return BacnetObjectType.MultiState_Input;
                case "pulse-converter":
                    return BacnetObjectType.PulseConverter;
                case "virtual":
                    return BacnetObjectType.Virtual;

                default:
                    return BacnetObjectType.None;
            }
        }

        /// <summary>
        /// Reads the number after the single underscore without checking the prefix, so "foo_7"
        /// gives 7. Null, a malformed name, or a non-numeric or negative part gives 0, which cannot
        /// be told apart from a real instance 0.
        /// </summary>
        public static uint ParseObjectInstance(string name)
        {
            if (name == null)
            {
                return 0;
            }

            var split = name.Split('_');

            if (split.Length != 2)
            {
                return 0;
            }

            if (uint.TryParse(split[1], out var instance))
            {
                return instance;
            }

            return 0;
        }
    }
}
