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
		LightWarmIntensity
	}
}
