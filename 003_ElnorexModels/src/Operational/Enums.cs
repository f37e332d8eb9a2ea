/*
 * Operational choices for stored data resolution and retention, day/night windows, device roles
 * and lockable settings.
 */
using System;

namespace Elnorex.Models.Operational
{
	/// <summary>
	/// ThreeMinute is 3, after AllAvailable (2), so numeric order does not match fineness. Compare
	/// members by name, not with &lt; or &gt;.
	/// </summary>
	public enum DataResolution : byte
	{
		OneHour = 0,        
        TenMinute = 1,        
        AllAvailable = 2,       
        ThreeMinute = 3
	}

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

	public enum DayNightOption : int
	{
		TwentyFourHours,
		DayOnly,
		NightOnly,
		CustomTime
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

	/// <summary>
	/// These are bit flags, combined with |; for example, P1Interval | EcSteering is 5. None (0)
	/// means no bit is set. A new member needs the next power of two, 16.
	/// </summary>
	[Flags]
	public enum CSPCopilotLocks : int
	{
		None = 0,
		P1Interval =  1,
        P1Quantity = 2,
		EcSteering = 4,
		FieldCapacity = 8,
	}
}
