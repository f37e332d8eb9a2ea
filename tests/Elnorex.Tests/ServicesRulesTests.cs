using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.Resources;
using Elnorex.Services.Rules;
using Xunit;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Tests
{
    public class ServicesRulesTests
    {
        static readonly Guid RuleGroup = Guid.NewGuid();

        class ClockFormatter : IDateTimeFormatter
        {
            public string Format(DateTime dateTime) => dateTime.ToString("HH:mm");
            public string Format(TimeSpan timeSpan) => timeSpan.ToString(@"hh\:mm");
            public string FormatLongDateTime(DateTime dateTime) => dateTime.ToString("u");
        }

        static RuleDescriptionFormatter formatter() =>
            new RuleDescriptionFormatter(new SensorReadingFormatter(new SensorReadingConverter(UnitOfMeasure.Celsius)), new ClockFormatter());

        static (Container, DeviceResponse fan, DeviceResponse pump, DeviceScheduleResponse fanSchedule) controller()
        {
            var fan = new DeviceResponse { Guid = Guid.NewGuid(), Name = "Fan", DeviceType = DeviceType.Fan };
            var pump = new DeviceResponse { Guid = Guid.NewGuid(), Name = "Pump", DeviceType = DeviceType.Pump };
            var schedule = new DeviceScheduleResponse
            {
                DeviceId = fan.Guid, RuleGroupId = RuleGroup, IsActive = true, DaysOfWeek = DayOfWeek.Everyday,
                StartTime = TimeSpan.FromHours(6), EndTime = TimeSpan.FromHours(18)
            };
            var container = new Container
            {
                Modules = new List<ModuleResponse> { new ModuleResponse { Devices = new[] { fan, pump }, Sensors = new SensorResponse[0] } },
                Schedules = new List<DeviceScheduleResponse> { schedule },
                SensorTriggers = new List<DeviceSensorTriggerResponse>(),
                Timers = new List<DeviceTimerResponse>
                {
                    new DeviceTimerResponse { DeviceId = pump.Guid, RuleGroupId = RuleGroup, IsActive = false, Frequency = TimeSpan.FromHours(1), Duration = TimeSpan.FromMinutes(5) }
                }
            };

            return (container, fan, pump, schedule);
        }

        [Theory]
        [InlineData(true, true)]    // a timer on the fan meets the fan's active schedule
        [InlineData(false, false)]  // the pump's only timer is inactive: nothing to warn of
        public void TimerOnADeviceWithActiveRulesWarnsOfTheConflict(bool onFan, bool warns)
        {
            var (container, fan, pump, _) = controller();
            var evaluator = new RulesEvaluator(null, null, null, container, formatter());
            var device = onFan ? fan : pump;

            Assert.Equal(warns, evaluator.ShowTimerWarning(device, RuleGroup));
            Assert.Equal(warns, evaluator.GetTimerOtherRulesDescription(device, RuleGroup).Any());
        }

        [Fact]
        public void ScheduleBeingEditedIsNotItsOwnConflict()
        {
            var (container, fan, _, schedule) = controller();
            var evaluator = new RulesEvaluator(null, schedule, null, container, formatter());

            Assert.False(evaluator.ShowScheduleWarning(fan, RuleGroup));
            Assert.Empty(evaluator.GetScheduleOtherRulesDescription(fan, RuleGroup));
        }

        [Theory]
        [InlineData(DeviceType.Pump, true)]
        [InlineData(DeviceType.Fan, false)]
        public void RulesOnReservoirDevicesCarryTheirExceptionNote(DeviceType deviceType, bool noted)
        {
            var (container, _, _, _) = controller();
            var devices = new List<DeviceResponse> { new DeviceResponse { Guid = Guid.NewGuid(), Name = "Device", DeviceType = deviceType } };

            var descriptions = new RulesEvaluator(null, null, null, container, formatter())
                .GetTimerDescription(DayNightOption.Day, null, null, devices, TimeSpan.FromHours(1), TimeSpan.FromMinutes(5));

            Assert.Equal(noted, descriptions.Contains(Documentation.ReservoirFillDrainExceptionDescription));
        }

        [Theory]
        [InlineData(0, "Pump will run until the task is stopped when the task is started.")]
        [InlineData(15, "Pump will run for 15 minutes when the task is started.")]
        public void ManualTaskIsDescribedWithItsDurationAndTheDevicesOtherRules(int minutes, string sentence)
        {
            var (container, fan, pump, _) = controller();
            var evaluator = new RulesEvaluator(null, null, null, container, formatter());

            var descriptions = evaluator.GetManualTaskDescription(new[] { pump }, TimeSpan.FromMinutes(minutes)).ToList();

            Assert.Equal(new[] { sentence, Documentation.ReservoirFillDrainExceptionDescription }, descriptions);
            Assert.Equal(new[] { Documentation.DeviceScheduleDescription }, evaluator.GetManualTaskOtherRulesDescription(fan, RuleGroup));
            Assert.Empty(evaluator.GetManualTaskOtherRulesDescription(pump, RuleGroup));
        }

        [Fact]
        public void EachKindOfRuleIsDescribed()
        {
            var describer = formatter();

            Assert.Equal(Documentation.DeviceScheduleDescription,
                describer.GetScheduleDescription(new[] { "Fan" }, DayOfWeek.Everyday, TimeSpan.FromHours(6), TimeSpan.FromHours(18)));
            Assert.Equal(Documentation.DeviceTimerDescription,
                describer.GetTimerDescription(DayNightOption.Night, null, null, new[] { "Fan" }, TimeSpan.FromHours(1), TimeSpan.FromMinutes(10)));
            Assert.Equal(Documentation.SensorAlertDescription,
                describer.GetAlertDescription(DayNightOption.Anytime, null, null, "Air", ParticleSensor.Temperature, null, null, 30, "Above", null));
            Assert.Equal(Documentation.CameraScheduleDescription, describer.GetCameraScheduleDescription("Cam", TimeSpan.FromHours(9)));
        }

        [Theory]
        [InlineData(false, false, false, null)]
        [InlineData(true, false, false, null)]
        [InlineData(false, true, false, null)]
        [InlineData(false, false, true, null)]
        [InlineData(false, false, false, 15)]
        public void SensorTriggerDescriptionFollowsTheTriggerKind(bool lightLevel, bool adaptive, bool isOverride, int? minimumMinutes)
        {
            var trigger = new SensorTrigger
            {
                DayNightOption = DayNightOption.Day, ParticleSensor = ParticleSensor.Temperature, SensorName = "Air",
                DeviceNames = new[] { "Fan" }, ComparisonName = "Above", Value = 80, ResetThreshold = 78,
                IsLightLevelTrigger = lightLevel, IsAdaptiveLightDimming = adaptive, IsOverride = isOverride,
                MinimumDuration = minimumMinutes.HasValue ? TimeSpan.FromMinutes(minimumMinutes.Value) : (TimeSpan?)null
            };
            var expected = lightLevel ? Documentation.LightLevelSensorTriggerDescription
                : adaptive ? Documentation.AdaptiveLightDimmingDescription
                : isOverride ? Documentation.SensorTriggerOverrideDescription
                : minimumMinutes.HasValue ? Documentation.SensorTriggerMinimumDurationDescription
                : Documentation.SensorTriggerDescription;

            Assert.Equal(expected, formatter().GetSensorTriggerDescription(trigger));
        }
    }
}
