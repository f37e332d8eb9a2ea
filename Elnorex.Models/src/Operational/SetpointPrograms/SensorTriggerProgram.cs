/*
 * Turns a daily setpoint schedule into one DeviceSensorTrigger per time segment, each firing on a
 * sensor comparison against that segment's value. GetRules takes segments from
 * SetpointScheduleDaily.IterateHourly, reuses stored Rules by position, fills them through
 * generateDeviceSensorTrigger and deactivates leftovers. The trigger value and reset threshold
 * come from ComparisonType.GetValueAndReset with the program's DeadBand and Offset. Duration
 * limits, override and sensor are copied unchanged. The first device setting sits on the trigger
 * and the rest become RuleDevice rows.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational.SetpointPrograms
{
  public class SensorTriggerProgram : ApiEntity
  {
    /// <example>Synthetic Morning/Noon</example>
    public string Name { get; set; }
    /// <example>true</example>
    public bool IsActive { get; set; }
    /// <example>dli</example>
    public SetpointVariables SetpointVariable { get; set; }

    /// <example>1</example>
    public int? DosingRecipeId { get; set; }
    /// <example>80 for 80 percent</example>
    public int? ThrottleFadeIn { get; set; }
    /// <example>80 for 80 percent</example>
    public int? ThrottleFadeOut { get; set; }

    /// <summary>
    /// For example a DeadBand of 0.2 lead to a setpoint of 4.6 when the reading is 
    /// below 4.4 (setpoint - deadband) or above 4.8 (setpoint + deadband)
    /// </summary>
    /// <example>0</example>
    public decimal DeadBand { get; set; }
    /// <example>1</example>
    public decimal Offset { get; set; }
    public UnitOfMeasure? UnitOfMeasure { get; set; }
    public ComparisonType ComparisonType { get; set; }
    public TimeSpan? MinimumDuration { get; set; }
    public TimeSpan? MinRunDuration { get; set; }
    public TimeSpan? MaxRunDuration { get; set; }
    public bool? MaxRunForceOff { get; set; }
    public bool IsOverride { get; set; }
    public DayNightOption DayNightOption { get; set; }
    public bool IsProportionalControl { get; set; }
    public byte? PropControlStartingThrottle { get; set; }
    public TimeSpan? PropControlRefreshRate { get; set; }
    public bool IsAdaptiveLightDimming { get; set; }

    public int SensorId { get; set; }
    public Sensor Sensor { get; set; }

    public int? SetpointScheduleDailyId { get; set; }
    public virtual SetpointScheduleDaily SetpointScheduleDaily { get; set; }
    public virtual ICollection<DeviceSensorTrigger> Rules { get; set; }

    public virtual ICollection<ProgramDeviceSetting> DeviceSettings { get; set; }
    public virtual ICollection<ReferenceSensorEntity> ReferenceSensorEntities { get; set; }
    public int? RoomId { get; set; }
    public virtual Room Room { get; set; }
    public int ContainerId { get; set; }
    public virtual Container Container { get; set; }

    public virtual int? AdvancedRulesProgramId { get; set; }
    public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }

    public SensorTriggerProgram()
    {
      Rules = new List<DeviceSensorTrigger>();
      DeviceSettings = new List<ProgramDeviceSetting>();
      ReferenceSensorEntities = new List<ReferenceSensorEntity>();
    }

    /// <summary>
    /// Lazy, as in the other programs. Segment n updates the n-th stored trigger, and extra
    /// segments create new triggers that the caller must save. Stored triggers beyond the last
    /// segment are deactivated unless they are already inactive and delete-stamped.
    /// </summary>
    public IEnumerable<DeviceSensorTrigger> GetRules(RuleGroup group)
    {
      var dailyCount = 0;
      var triggerCount = Rules.Count;

      // SetpointScheduleDaily must be loaded, since the segments come from its own IterateHourly
      // for this program's variable.
      foreach (var settings in SetpointScheduleDaily?.IterateHourly(SetpointVariable) ?? Enumerable.Empty<HourlyValues>())
      {
        if (triggerCount > dailyCount)
        {
          var rule = Rules.ElementAt(dailyCount);
          yield return generateDeviceSensorTrigger(settings, rule, group);
        }
        else
        {
          yield return generateDeviceSensorTrigger(settings, null, group);
        }
        dailyCount++;
      }

      while (triggerCount > dailyCount)
      {
        var rule = Rules.ElementAt(dailyCount);
        if (rule.DeleteTimestamp == null || rule.IsActive)
        {
          yield return deactivate(rule);
        }
        dailyCount++;
      }
    }

    DeviceSensorTrigger generateDeviceSensorTrigger(HourlyValues settings, DeviceSensorTrigger rule, RuleGroup group)
    {
      if (rule == null)
      {
        rule = new DeviceSensorTrigger();
      }

      // The base is the segment value, not a fixed setpoint, so each time window gets its own
      // value and reset pair.
      var valueAndReset = ComparisonType.GetValueAndReset(settings.ThrottleValue, DeadBand, Offset);

      rule.Value = valueAndReset.Item1;
      rule.ResetThreshold = valueAndReset.Item2;

      rule.SetPointOffset = Offset;
      // This is always CustomTime; the method does not read the program's DayNightOption property.
      rule.DayNightOption = DayNightOption.CustomTime;

      rule.StartTime = settings.Start;
      rule.EndTime = settings.End;

      rule.ComparisonType = ComparisonType;
      rule.MinimumDuration = MinimumDuration;
      rule.MinRunDuration = MinRunDuration;
      rule.MaxRunDuration = MaxRunDuration;
      rule.MaxRunForceOff = MaxRunForceOff;
      rule.IsOverride = IsOverride;
      rule.IsActive = IsActive;
      rule.DisplayName = $"{Name} {settings.Start}-{settings.End}";

      // Clearing these lets a reused, previously deactivated trigger come back.
      rule.DeleteTimestamp = null;
      rule.DeleteIpAddress = "";
      rule.SensorId = SensorId;
      rule.Sensor = Sensor;
      rule.RuleGroupId = group.Id;
      rule.RuleGroup = group;

      // Old device rows are stamped deleted and kept; new rows are appended after them.
      foreach (var r in rule.RuleDevices)
      {
        r.DeleteTimestamp = DateTime.UtcNow;
      }

      var first = true;
      foreach (var device in DeviceSettings)
      {
        if (first)
        {
          rule.Device = device.Device;
          rule.DeviceId = device.DeviceId;
          rule.Throttle = device.Throttle;
          rule.BacnetValue = device.BacNetValue;
          // The rule-level SetpointOption is the first device's variable, not the program's
          // SetpointVariable.
          rule.SetpointOption = device.SetpointVariables;

          first = false;
        }
        else
        {
          // Unlike in ScheduleProgram, throttle and BACnet value are copied unscaled, and these
          // rows store no offset.
          rule.RuleDevices.Add(new RuleDevice
          {
            SensorTriggerId = rule.Id,
            DeviceSensorTrigger = rule,
            DeviceId = device.DeviceId,
            Throttle = device.Throttle,
            BacnetValue = device.BacNetValue,
            SetPointOptions = device.SetpointVariables
          });
        }
      }

      return rule;
    }

    /// <summary>
    /// Soft-deletes the trigger by marking it inactive with a UTC delete timestamp; the row itself
    /// stays.
    /// </summary>
    DeviceSensorTrigger deactivate(DeviceSensorTrigger rule)
    {
      rule.IsActive = false;
      rule.DeleteTimestamp = DateTime.UtcNow;

      return rule;
    }
  }
}
