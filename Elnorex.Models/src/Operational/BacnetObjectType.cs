/*
 * Numbering is implicit from Binary_Value (0) and None is 9, so the default is Binary_Value.
 * Inserting a member shifts every later number.
 */
namespace Elnorex.Models.Operational
{
	public enum BacnetObjectType
	{
		Binary_Value,
		Binary_Output,
		Binary_Input,
		Analog_Value,
		Analog_Output,
		Analog_Input,
		Multistate_Value,
        MultiState_Output,
        MultiState_Input,
        None,

        // Custom types for the egw
        PulseConverter,
        Virtual
	}
}
