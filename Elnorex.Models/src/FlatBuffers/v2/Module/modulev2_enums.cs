/*
 * Byte-backed enums for v2 module FlatBuffers: comparison direction, day/night option, days of the
 * week, device type, grow medium and interface type. The numbers are the values stored in the
 * buffer.
 */
namespace Elnorex.Models.FlatBuffers.v2.Module
{

	public enum fbComparisonType : byte
	{
		IsGreaterThan = 0,
		IsLessThan = 1
	};

	public enum fbDayNightOption : byte
	{
		TwentyFourHours = 0,
		DayOnly = 1,
		NightOnly = 2,
		CustomTime = 3
	};

	/// <summary>
	/// Days are bit flags combined with OR: Monday, Wednesday and Friday give 1+4+16 = 21, and
	/// Everyday is 127, all seven bits. There is no [Flags], so ToString of 21 prints "21".
	/// </summary>
	public enum fbDayOfWeek : byte
	{
		None = 0,
		Monday = 1,
		Tuesday = 2,
		Wednesday = 4,
		Thursday = 8,
		Friday = 16,
		Saturday = 32,
		Sunday = 64,
		Everyday = 127
	};

	public enum fbDeviceType : byte
	{
		None = 0,
		ReservoirChiller = 1,
		ReservoirPump = 2,
		Light = 3,
		Fan = 4,
		Heater = 5,
		AirConditioner = 6,
		Humidifier = 7,
		Dehumidifier = 8,
		Co2Burner = 9,
		Co2Regulator = 10,
		ExhaustFan = 11,
		Irrigation = 12,
		DosingPump = 13,
		ReservoirFill = 14,
		ReservoirDrain = 15,
		NotInUse = 16,
		LightAnalog = 17,
		LightPwm = 18,
		DosingPumpInline = 19,
		MotorVents = 20,
		ThermalScreen = 21,
		ShadingScreen = 22,
		PadPump = 23,
		Valve = 24,
		ExclusiveValve = 25,
		LightAnalogHps = 26,
		LightAnalogCmh = 27,
		LightAnalogLed = 28,
		BatchTank = 29
	};

	public enum fbGrowMedium : byte
	{
		Undefined = 0,
		PottingSoil = 1,
		Rockwool = 2,
		Other = 3,
		MineralSoil = 4,
		ClayPebbles = 5,
		Perlite = 6
	};

	/// <summary>
	/// Default is 0 and None is 1, so a zero byte means Default, not None.
	/// </summary>
	public enum fbInterfaceType : byte
	{
		Default = 0,
		None = 1,
		OnOff = 2,
		PercentageSlider = 3,
		FourToTwentyMilliampSlider = 4,
		ZeroToTenVoltSlider = 5
	};


} // FlatBuffers.v2.Module
