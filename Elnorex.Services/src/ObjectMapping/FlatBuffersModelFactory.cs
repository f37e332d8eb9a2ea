/*
 * Serializes a device and its active rules (schedules, sensor triggers and timers) into
 * FlatBuffers tables, and builds separate sensor calibration and motor-control tables.
 * CreateDevice filters each rule collection with IsRuleActive and hands every rule to its builder.
 * Each rule builder asks ApiModelFactory for the extra devices, throttles and dosing rates of
 * multi-device modules, then writes them as vectors. All methods write into one FlatBufferBuilder
 * supplied by the caller and return offsets that the caller must nest in a parent table or finish.
 * Null optional values are written as 0, false or NotSet.
 */
using System.Collections.Generic;
using System.Linq;
using Google.FlatBuffers;
using Elnorex.Models.FlatBuffers.Module;
using Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping
{
	public class FlatBuffersModelFactory
	{
		public static Offset<fbDevice> CreateDevice(FlatBufferBuilder flatBufferBuilder, Device device, bool isMultiDevice)
		{
			// Each rule's strings and vectors are built here, before the device table starts,
			// because FlatBuffers cannot nest one object's construction inside another's.
			var schedules = device.DeviceSchedules.Where(s => s.IsRuleActive()).Select(s => CreateSchedule(flatBufferBuilder, s, isMultiDevice, device)).ToArray();
			var sensorTriggers = device.DeviceSensorTriggers.Where(t => t.IsRuleActive()).Select(t => CreateSensorTrigger(flatBufferBuilder, t, isMultiDevice, device)).ToArray();
			var timers = device.DeviceTimers.Where(t => t.IsRuleActive()).Select(t => CreateTimer(flatBufferBuilder, t, isMultiDevice, device)).ToArray();

			// The enum casts carry numeric values across unchanged, so the model and FlatBuffers
			// enums must keep matching numbers.
			var deviceOffset = fbDevice.CreatefbDevice(flatBufferBuilder,
				(fbParticleDevice)device.ParticleDevice,
				(fbDeviceType)device.DeviceType,
				device.DosingRatio ?? 0,
				(float?)device.MaxGallonsPerHour ?? 0,
				fbDevice.CreateSchedulesVector(flatBufferBuilder, schedules),
				fbDevice.CreateSensorTriggersVector(flatBufferBuilder, sensorTriggers),
				fbDevice.CreateTimersVector(flatBufferBuilder, timers));
			return deviceOffset;
		}

		/// <summary>
		/// Builds a one-off table that runs a single output of the module for the given time.
		/// </summary>
		public static Offset<fbMotorControlDevice> CreateMotorControlDevice(FlatBufferBuilder flatBufferBuilder, Device device, System.TimeSpan duration)
		{
			// Device.Module must be loaded for the serial number; fractional seconds are dropped,
			// so 90.7 seconds is sent as 90.
			return fbMotorControlDevice.CreatefbMotorControlDevice(flatBufferBuilder,
				flatBufferBuilder.CreateString(device.Module.SerialNumber),
				(fbParticleDevice)device.ParticleDevice,
				(uint)duration.TotalSeconds);
		}

		public static Offset<fbSchedule> CreateSchedule(FlatBufferBuilder flatBufferBuilder, DeviceSchedule schedule, bool isMultiDevice, Device device)
		{
			// The device list and the throttle list returned through the out parameter are written
			// as parallel vectors, so their order is kept.
			var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, schedule.Device, device.ParticleDevice, schedule.RuleDevices, out var additionalThrottles);
			
			// -1 is sent when the rule belongs to another device or has no throttle; for example,
			// a rule owned by a sibling device on the same module gets -1.
			var primaryThrottle = (schedule.DeviceId == device.Id && schedule.Throttle != null) ? schedule.Throttle.Value : -1;

			// Soft-deleted recipe parts (those with a DeleteTimestamp) are skipped; with no
			// recipe, null is passed on.
			var dosingRecipeParts = schedule.DosingRecipe?.DosingRecipeParts.Where(p => p.DeleteTimestamp == null).ToArray();
			var dosingRate = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottles, out var additionalInlineDosingRates);

			// Start and end times are sent as whole seconds; a null dosing rate becomes 0.
			var scheduleOffset = fbSchedule.CreatefbSchedule(flatBufferBuilder,
				(fbDayOfWeek)schedule.DaysOfWeek,
				(int)schedule.StartTime.TotalSeconds,
				(int)schedule.EndTime.TotalSeconds,
				primaryThrottle,
				schedule.ThrottleFadeIn ?? 0,
				schedule.ThrottleFadeOut ?? 0,
				(float?)dosingRate ?? 0f,
				fbSchedule.CreateAdditionalDevicesVector(flatBufferBuilder, additionalDevices.Select(d => (int)d).ToArray()),
				fbSchedule.CreateAdditionalThrottlesVector(flatBufferBuilder, additionalThrottles.ToArray()),
				fbSchedule.CreateAdditionalInlineDosingRatesVector(flatBufferBuilder, getConvertedInlineDosingRates(additionalInlineDosingRates)));
			return scheduleOffset;
		}
		
		public static Offset<fbSensor> CreateSensor(FlatBufferBuilder flatBufferBuilder, Sensor sensor)
		{
			// Null calibration values become 0, and a missing unit or metric becomes NotSet, sent
			// as a single byte.
			var flatBufferModel = fbSensor.CreatefbSensor(flatBufferBuilder,
				(fbParticleSensor)sensor.ParticleSensor,
				sensor.CalibrationSlope2 ?? 0,
				sensor.CalibrationSlope ?? 0,
				sensor.CalibrationIntercept ?? 0,
				(byte)(sensor.CalibrationUnitOfMeasure ?? UnitOfMeasure.NotSet),
				(byte) (sensor.CalibrationDataPointMetric ?? DataPointMetric.NotSet),
				sensor.CalibrationTemperature ?? 0);
			return flatBufferModel;
		}

		public static Offset<fbSensorTrigger> CreateSensorTrigger(FlatBufferBuilder flatBufferBuilder, DeviceSensorTrigger sensorTrigger, bool isMultiDevice, Device device)
		{
			var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, sensorTrigger.Device, device.ParticleDevice, sensorTrigger.RuleDevices, out var additionalThrottles);
			// Same ownership rule as for schedules: -1 unless this device owns the rule and a
			// throttle is set.
			var primaryThrottle = (sensorTrigger.DeviceId == device.Id && sensorTrigger.Throttle != null) ? sensorTrigger.Throttle.Value : -1;
			
			var dosingRecipeParts = sensorTrigger.DosingRecipe?.DosingRecipeParts.Where(p => p.DeleteTimestamp == null).ToArray();
			var dosingRate = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottles, out var additionalInlineDosingRates);

			// The trigger names the sensor's own module serial, which can differ from the device's
			// module. Unset optional durations and times are sent as 0 seconds.
			var sensorTriggerOffset = fbSensorTrigger.CreatefbSensorTrigger(flatBufferBuilder,
				(fbDayNightOption)sensorTrigger.DayNightOption,
				flatBufferBuilder.CreateString(sensorTrigger.Sensor.Module.SerialNumber), 
				(fbParticleSensor)sensorTrigger.Sensor.ParticleSensor,
				(fbComparisonType)sensorTrigger.ComparisonType,
				(float)sensorTrigger.Value, 
				(float)sensorTrigger.ResetThreshold, 
				(int)(sensorTrigger.MinimumDuration?.TotalSeconds ?? 0), 
				(int)(sensorTrigger.MinRunDuration?.TotalSeconds ?? 0),
				(int)(sensorTrigger.MaxRunDuration?.TotalSeconds ?? 0),
				sensorTrigger.MaxRunForceOff ?? false,
				(int)(sensorTrigger.StartTime?.TotalSeconds ?? 0),
				(int)(sensorTrigger.EndTime?.TotalSeconds ?? 0),
				sensorTrigger.IsOverride,
				primaryThrottle,
				(float?)dosingRate ?? 0f,
				fbSensorTrigger.CreateAdditionalDevicesVector(flatBufferBuilder, additionalDevices.Select(d => (int)d).ToArray()),
				fbSensorTrigger.CreateAdditionalThrottlesVector(flatBufferBuilder, additionalThrottles.ToArray()),
				fbSchedule.CreateAdditionalInlineDosingRatesVector(flatBufferBuilder, getConvertedInlineDosingRates(additionalInlineDosingRates)),
				sensorTrigger.IsProportionalControl, 
				sensorTrigger.PropControlStartingThrottle ?? 0,
				(int)(sensorTrigger.PropControlRefreshRate?.TotalSeconds ?? 0));
			return sensorTriggerOffset;
		}
		
		public static Offset<fbTimer> CreateTimer(FlatBufferBuilder flatBufferBuilder, DeviceTimer timer, bool isMultiDevice, Device device)
		{
			var additionalDevices = ApiModelFactory.GetAdditionalMultiDeviceModuleDevices(device.ModuleId, isMultiDevice, timer.Device, device.ParticleDevice, timer.RuleDevices, out var additionalThrottles);
			var primaryThrottle = (timer.DeviceId == device.Id && timer.Throttle != null) ? timer.Throttle.Value : -1;
			
			var dosingRecipeParts = timer.DosingRecipe?.DosingRecipeParts.Where(p => p.DeleteTimestamp == null).ToArray();
			var dosingRate = ApiModelFactory.GetDosingRecipeParts(device, dosingRecipeParts, additionalDevices, additionalThrottles, out var additionalInlineDosingRates);

			// The start timestamp goes out as Unix time through DateTimeProvider, while Frequency
			// and Duration are required TimeSpans.
			var timerOffset = fbTimer.CreatefbTimer(flatBufferBuilder,
				(fbDayNightOption)timer.DayNightOption,
				DateTimeProvider.GetUnixTimestamp(timer.StartTimestamp),
				(int)(timer.StartTime?.TotalSeconds ?? 0), 
				(int)(timer.EndTime?.TotalSeconds ?? 0),
				(int)timer.Frequency.TotalSeconds,
				(int)timer.Duration.TotalSeconds,
				primaryThrottle,
				(float?)dosingRate ?? 0f,
				fbTimer.CreateAdditionalDevicesVector(flatBufferBuilder, additionalDevices.Select(d => (int)d).ToArray()),
				fbTimer.CreateAdditionalThrottlesVector(flatBufferBuilder, additionalThrottles.ToArray()),
				fbSchedule.CreateAdditionalInlineDosingRatesVector(flatBufferBuilder, getConvertedInlineDosingRates(additionalInlineDosingRates)),
				(int)(timer.SyncTime?.TotalSeconds ?? 0));
			return timerOffset;
		}

		/// <summary>
		/// Converts inline dosing rates to fixed point with two decimals, so that each rate fits in
		/// two bytes.
		/// </summary>
		private static ushort[] getConvertedInlineDosingRates(IEnumerable<float> inlineDosingRates)
		{
			// Scales by 100 and truncates: 2.5 becomes 250 and 1.234 becomes 123. Only rates from
			// 0 to 655.35 fit the ushort range.
			return inlineDosingRates.Select(f => (ushort)(f * 100)).ToArray();
		}
	}
}
