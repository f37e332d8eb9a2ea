/*
 * Does the same name conversion for the System.IO.BACnet BacnetObjectTypes enum, producing the
 * same kind_instance strings as BacnetObjectTypeExtension, so a name written for one enum parses
 * for the other. ToBacnetObject reverses ToBacnetString in one step. It returns both type and
 * instance as a BacnetObjectId, or null when any part is unusable.
 */
namespace Elnorex.Models.Operational
{
    using System;
    using System.IO.BACnet;

    public static class BacnetObjectTypesExtension
    {
        public static string ToBacnetString(this BacnetObjectTypes bacnetObjectType, uint instance)
        {
            switch (bacnetObjectType)
            {
                case BacnetObjectTypes.OBJECT_BINARY_VALUE:
                    return $"binary-value_{instance}";
                case BacnetObjectTypes.OBJECT_BINARY_OUTPUT:
                    return $"binary-output_{instance}";
                case BacnetObjectTypes.OBJECT_BINARY_INPUT:
                    return $"binary-input_{instance}";
                case BacnetObjectTypes.OBJECT_ANALOG_INPUT:
                    return $"analog-input_{instance}";
                case BacnetObjectTypes.OBJECT_ANALOG_OUTPUT:
                    return $"analog-output_{instance}";
                case BacnetObjectTypes.OBJECT_ANALOG_VALUE:
                    return $"analog-value_{instance}";
                case BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE:
                    return $"multistate-value_{instance}";
                case BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT:
                    return $"multistate-output_{instance}";
                case BacnetObjectTypes.OBJECT_MULTI_STATE_INPUT:
                    return $"multistate-input_{instance}";
                case BacnetObjectTypes.OBJECT_PULSE_CONVERTER:
                    return $"pulse-converter_{instance}";
                case BacnetObjectTypes.VIRTUAL:
                    // Instance 0 gives the bare "virtual", which ToBacnetObject turns back into
                    // VIRTUAL with instance 0.
                    return instance > 0 ? $"virtual_{instance}" : "virtual";

                default:
                    // "None" has no underscore, so ToBacnetObject returns null for it.
                    return "None";
            }
        }

        /// <summary>
        /// The string is the extension receiver, so it is called as name.ToBacnetObject().
        /// </summary>
        public static BacnetObjectId? ToBacnetObject(this string bacnetName)
        {
            if (bacnetName == null)
            {
                return null;
            }

            // This is checked before splitting because the bare name has no underscore and would
            // otherwise fail the two-part test.
            if (bacnetName == "virtual")
            {
                return new BacnetObjectId(BacnetObjectTypes.VIRTUAL, 0);
            }

            var split = bacnetName.Split('_');

            if (split.Length != 2)
            {
                return null;
            }

            // Unlike ParseObjectInstance, a bad number fails the whole parse: "analog-input_x" and
            // "analog-input_-3" give null rather than instance 0.
            if (!uint.TryParse(split[1], out var instance))
            {
                return null;
            }

            // The prefix is matched case-sensitively: "binary-output_4" gives OBJECT_BINARY_OUTPUT
            // with instance 4, while "Binary-Output_4" gives null.
            switch (split[0])
            {
                case "binary-value":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_VALUE, instance);
                case "binary-output":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_OUTPUT, instance);
                case "binary-input":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_BINARY_INPUT, instance);

                case "analog-output":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_OUTPUT, instance);
                case "analog-input":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_INPUT, instance);
                case "analog-value":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_ANALOG_VALUE, instance);

                case "multistate-value":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_VALUE, instance);
                case "multistate-output":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_OUTPUT, instance);
                case "multistate-input":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_MULTI_STATE_INPUT, instance);

                case "pulse-converter":
                    return new BacnetObjectId(BacnetObjectTypes.OBJECT_PULSE_CONVERTER, instance);

                case "virtual":
                    return new BacnetObjectId(BacnetObjectTypes.VIRTUAL, instance);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Pulse converters count as inputs; other types qualify only if their upper-case enum name
        /// contains INPUT. VIRTUAL is not an input here, unlike Virtual in
        /// BacnetObjectTypeExtension.IsInput.
        /// </summary>
        public static bool IsInput(this BacnetObjectTypes bacnetObjectType)
        {
            if (bacnetObjectType == BacnetObjectTypes.OBJECT_PULSE_CONVERTER)
            {
                return true;
            }

            return bacnetObjectType.ToString().Contains("INPUT");
        }
    }
}
