/*
 * Stand-in for the BacnetObjectTypes enum of the BACnet protocol library (System.IO.BACnet), which no registry
 * here serves. Only the names the project uses. The numbers are the object-type numbers of the BACnet standard,
 * because the project sends (int)objectType to the gateway; VIRTUAL is the gateway's own type and takes the
 * first number the standard leaves to vendors (128). Names are parsed from the gateway's replies (Enum.TryParse).
 */
namespace System.IO.BACnet
{
    public enum BacnetObjectTypes
    {
        OBJECT_ANALOG_INPUT = 0,
        OBJECT_ANALOG_OUTPUT = 1,
        OBJECT_ANALOG_VALUE = 2,
        OBJECT_BINARY_INPUT = 3,
        OBJECT_BINARY_OUTPUT = 4,
        OBJECT_BINARY_VALUE = 5,
        OBJECT_MULTI_STATE_INPUT = 13,
        OBJECT_MULTI_STATE_OUTPUT = 14,
        OBJECT_MULTI_STATE_VALUE = 19,
        OBJECT_PULSE_CONVERTER = 24,
        VIRTUAL = 128
    }
}
