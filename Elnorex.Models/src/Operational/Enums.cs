/*
 * Operational choices for stored data retention and device roles. Data resolution, day/night
 * windows and lockable settings have their own files (DataResolution.cs, DayNightOption.cs,
 * CSPCopilotLocks.cs).
 */
using System;

namespace Elnorex.Models.Operational
{
	/// <summary>
	/// Numbering is implicit, 0 to 3, so the default is Undefined.
	/// </summary>
	public enum DataRetention : byte
	{
		Undefined,
		SixtyDays,
		OneYear,
		Unlimited
	}

	/// <summary>
	/// Numbering is implicit. Values 0 to 29 match fbDeviceType; LightWhiteIntensity starts at 30
	/// and LightWarmIntensity ends at 41, where fbDeviceType has no members.
	/// </summary>
	public enum DeviceType : int
	{
		None = 0,
		ReservoirChiller,
		ReservoirPump,
        Light,
		Fan,
		Heater,
		AirConditioner,
		Humidifier,
		Dehumidifier,
		Co2Burner,
		Co2Regulator,
		ExhaustFan,
        Irrigation,
        DosingPump,
        ReservoirFill,
        ReservoirDrain,
        NotInUse,
        LightAnalog,  // Controls analog lighting devices
        LightPwm,  // Pwm lights ie Lumigrow
        DosingPumpInline,
		MotorVents, // So the user can control individually their registered motor vent states/devices
		ThermalScreen,
        ShadingScreen,
		PadPump,
        Valve,
        ExclusiveValve, // only on or off
        LightAnalogHps,
        LightAnalogCmh,
        LightAnalogLed,
        BatchTank,
		LightWhiteIntensity, 
		LightWhiteShift, 
		LightRedIntensity,
		LightRedShift, 
		LightDeepRedIntensity, 
		LightFarRedIntensity, 
		LightUltravioletIntensity, 
		LightSpectrum,
		LightBlueIntensity, 
		LightGreenIntensity,
		LightCoolIntensity,
		LightWarmIntensity,

		/// <summary>
		/// Device roles of the Services and Mobile code, numbered from 42; fbDeviceType has none of
		/// them.
		/// </summary>
		AeroChem = 42,
		Aeroponics1 = 43,
		Aeroponics2 = 44,
		AirPump = 45,
		AutomaticDrainValve = 46,
		Battery = 47,
		BloomLight30W = 48,
		BloomLight80W = 49,
		Chiller = 50,
		Cooler = 51,
		Doser = 52,
		DosingPumpInlineModule = 53,
		Drain = 54,
		DrainValve = 55,
		Ethylene = 56,
		Exhaust = 57,
		Fill = 58,
		FillValve = 59,
		GrowLight = 60,
		GrowLight30W = 61,
		GrowLight40W = 62,
		GrowLight80W = 63,
		GrowLight90W = 64,
		GrowLight110W = 65,
		GrowLight120W = 66,
		GrowLight150W = 67,
		GrowLight160W = 68,
		GrowLight440W = 69,
		GrowLight480W = 70,
		GrowLight680W = 71,
		GrowLight780W = 72,
		InlineDosing = 73,
		InterLighting = 74,
		Io3 = 75,
		Motor = 76,
		MotorControl = 77,
		Pump = 78,
		SideLighting = 79,
		SmartValve = 80,
		Standard = 81,
		SupplementalLight = 82,
		Thermometer = 83,
		TopLighting = 84
	}
}
