/*
 * Turns a daily setpoint schedule into one DeviceSchedule per time segment of the day for a set of
 * devices. GetRules walks the segments from IterateHourly, reuses stored Rules by position and
 * fills each one through generateRule, then deactivates leftover rules. The first device setting
 * is written onto the rule and the rest become RuleDevice rows. Throttle and BACnet values are
 * scaled by the segment value when the device follows this program's variable. GetRules is lazy,
 * so nothing changes until it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational.SetpointPrograms
{
  public class ScheduleProgram : ApiEntity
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
    public DayOfWeek DaysOfWeek { get; set; }

    public virtual ICollection<DeviceSchedule> Rules { get; set; }
    public int? SetpointScheduleDailyId { get; set; }
    public virtual SetpointScheduleDaily SetpointScheduleDaily { get; set; }
    public virtual ICollection<ProgramDeviceSetting> DeviceSettings { get; set; }
    public virtual ICollection<ReferenceSensorEntity> ReferenceSensorEntities { get; set; }
    public int? RoomId { get; set; }
    public virtual Room Room { get; set; }
    public int ContainerId { get; set; }
    public virtual Container Container { get; set; }

    public virtual int? AdvancedRulesProgramId { get; set; }
    public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }

    public ScheduleProgram()
    {
      Rules = new List<DeviceSchedule>();
      DeviceSettings = new List<ProgramDeviceSetting>();
      ReferenceSensorEntities = new List<ReferenceSensorEntity>();
    }

    /// <summary>
    /// Segment n updates the n-th stored rule in enumeration order. New rules for extra segments
    /// are yielded but not added to Rules, so ruleCount stays the count on entry and the caller
    /// must save them.
    /// </summary>
    public IEnumerable<DeviceSchedule> GetRules(RuleGroup group)
    {
      var dailyCount = 0;
      var ruleCount = Rules.Count;

      var segments = SetpointScheduleDaily == null
        ? Enumerable.Empty<HourlyValues>()
        : IterateHourly(SetpointScheduleDaily);

      foreach (var settings in segments)
      {
        if (ruleCount > dailyCount)
        {
          var rule = Rules.ElementAt(dailyCount);
          yield return generateRule(settings, rule, group);
        }
        else
        {
          yield return generateRule(settings, null, group);
        }
        dailyCount++;
      }

      // Rules past the last segment are retired: 5 stored rules and 3 segments deactivate rules 4
      // and 5. With no segments, every stored rule goes through here.
      while (ruleCount > dailyCount)
      {
        var rule = Rules.ElementAt(dailyCount);
        // Skips rules that are already inactive and delete-stamped, so they are not re-stamped.
        if (rule.DeleteTimestamp == null || rule.IsActive)
        {
          yield return deactivate(rule);
        }
        dailyCount++;
      }
    }

    /// <summary>
    /// Yields LightsOn up to the first delta hour, then a segment between each pair of delta hours,
    /// then up to LightsOff. With value 20, LightsOn 06:00, deltas 10:00 (+2) and 14:00 (-1) and
    /// LightsOff 20:00, this gives 06:00-10:00 at 20, 10:00:01-14:00 at 22 and 14:00:01-20:00 at
    /// 19. Each delta replaces the previous offset instead of adding to it.
    /// </summary>
    public IEnumerable<HourlyValues> IterateHourly(SetpointScheduleDaily setpointScheduleDaily)
    {
      var point = setpointScheduleDaily.SetPoints
        .FirstOrDefault(x => x.SetpointType == this.SetpointVariable);

      var end = TimeSpan.Zero;
      var start = setpointScheduleDaily.LightsOn;
      var difference = 0m;

      var throttleIn = this.ThrottleFadeIn;

      // If no setpoint matches this program's variable, there are no segments.
      if (point == null)
      {
        yield break;
      }

      foreach (var delta in point.HourlyDeltas)
      {
        end = delta.Hour;

        yield return new HourlyValues(start, end, point.Value + difference)
        {
          ThrottleFadeIn = throttleIn
        };

        difference = delta.DeltaValue;

        // Only the first segment carries the fade-in; the fade-out goes on the final segment
        // alone.
        throttleIn = null;

        // The next segment starts one second after this one ends, so windows never share a
        // boundary second.
        start = end.Add(new TimeSpan(0, 0, 1));
      }

      end = setpointScheduleDaily.LightsOff;
      yield return new HourlyValues(start, end, point.Value + difference)
      {
        ThrottleFadeIn = throttleIn,
        ThrottleFadeOut = ThrottleFadeOut,
      };
    }

    DeviceSchedule generateRule(HourlyValues settings, DeviceSchedule rule, RuleGroup group)
    {
      if (rule == null)
      {
        rule = new DeviceSchedule();
      }

      rule.StartTime = settings.Start;
      rule.EndTime = settings.End;
      rule.IsActive = IsActive;
      rule.DisplayName = $"{Name} {settings.Start}-{settings.End}";
      rule.SetpointOption = SetpointVariable;
      rule.DaysOfWeek = DaysOfWeek;

      // Clearing the soft-delete fields revives a reused rule that was deactivated earlier.
      rule.DeleteTimestamp = null;
      rule.DeleteIpAddress = "";
      rule.RuleGroupId = group.Id;
      rule.RuleGroup = group;
      rule.ThrottleFadeIn = settings.ThrottleFadeIn;
      rule.ThrottleFadeOut = settings.ThrottleFadeOut;

      // Old device rows are only stamped deleted and kept; rows for the current settings are
      // appended below.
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
          rule.BacnetValue = device.BacNetValue;
          rule.Throttle = device.Throttle;

          if (device.SetpointVariables == SetpointVariable)
          {
            if (device.Throttle != null)
            {
              // The decimal-to-byte cast truncates, and it throws OverflowException outside 0-255.
              // Throttle 80 with segment value 50 gives 40; with 33 it gives 26.4, stored as 26.
              rule.Throttle = (byte)(device.Throttle.Value * (settings.ThrottleValue / 100.0m));
            }
          }

          //we want to set the setpoints of dosing controllers
          if (device.SetpointVariables == SetpointVariable 
            && !string.IsNullOrEmpty(device.BacNetValue))
          {
            // Only this first device gets its offset added: value 6.0 with offset 0.5 writes
            // "6.5".
            var newSetpoint = settings.ThrottleValue + device.SetpointOffset;
            rule.BacnetValue = newSetpoint.ToString();
          }
          

          rule.DeviceSetpointOption = device.SetpointVariables;
          rule.DeviceSetPointOffset = device.SetpointOffset;

          first = false;
        }
        else
        {
          var r = new RuleDevice
          {
            ScheduleId = rule.Id,
            DeviceSchedule = rule,
            DeviceId = device.DeviceId,
            Throttle = device.Throttle,
            BacnetValue = device.BacNetValue,
            SetPointOptions = device.SetpointVariables,
            SetPointOffset = device.SetpointOffset
          };

          if (device.SetpointVariables == SetpointVariable)
          {
            if (device.Throttle != null)
            {
              r.Throttle = (byte)(device.Throttle.Value * (settings.ThrottleValue / 100.0m));
            }
          }

          if (device.SetpointVariables == SetpointVariable
            && !string.IsNullOrEmpty(device.BacNetValue))
          {
            // Other devices get the raw segment value; their offset is stored in SetPointOffset
            // but not added.
            r.BacnetValue = settings.ThrottleValue.ToString();
          }

          rule.RuleDevices.Add(r);
        }
      }

      return rule;
    }

    DeviceSchedule deactivate(DeviceSchedule rule)
    {
      rule.IsActive = false;
      rule.DeleteTimestamp = DateTime.UtcNow;

      return rule;
    }
  }
}
