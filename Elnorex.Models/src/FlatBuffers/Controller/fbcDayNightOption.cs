/*
 * Day/night options for controller FlatBuffers, with the same numbers as the v2 module
 * fbDayNightOption.
 */
namespace Elnorex.Models.FlatBuffers.Controller
{

	public enum fbcDayNightOption
	{
		TwentyFourHours = 0,
		DayOnly = 1,
		NightOnly = 2,
		CustomTime = 3
	};


} // FlatBuffers.Controller
