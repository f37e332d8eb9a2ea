/*
 * Turns a daily setpoint schedule into one DeviceTimer per time segment for a set of devices.
 * GetRules takes segments from SetpointScheduleDaily.IterateHourly, reuses stored Rules by
 * position, fills each through generateRule and deactivates stored timers beyond the last segment.
 * Each timer gets the segment's time window, the program's name, activity and variable, and
 * unscaled device fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational.SetpointPrograms
{
  public class TimerProgram : ApiEntity
  {
    public string Name { get; set; }
    public bool IsActive { get; set; }
    public SetpointVariables SetpointVariable { get; set; }
    public int? ThrottleFadeIn { get; set; }
    public int? ThrottleFadeOut { get; set; }
    public TimeSpan? SyncTime { get; set; }
    public TimeSpan Frequency { get; set; }
    public TimeSpan Duration { get; set; }
    public int? SetpointScheduleDailyId { get; set; }
    public virtual SetpointScheduleDaily SetpointScheduleDaily { get; set; }
    public virtual ICollection<ProgramDeviceSetting> DeviceSettings { get; set; }
    public int? RoomId { get; set; }
    public virtual Room Room { get; set; }
    public int ContainerId { get; set; }
    public virtual Container Container { get; set; }

    public virtual int? DosingRecipeId { get; set; }
    public virtual DosingRecipe DosingRecipe { get; set; }

    public virtual ICollection<DeviceTimer> Rules { get; set; }

    public virtual int? AdvancedRulesProgramId { get; set; }
    public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }

    public TimerProgram()
    {
      Rules = new List<DeviceTimer>();
      DeviceSettings = new List<ProgramDeviceSetting>();
    }

    /// <summary>
    /// Lazy, so nothing changes until it is enumerated. New timers for extra segments are yielded
    /// but not added to Rules, so the caller must save them.
    /// </summary>
    public IEnumerable<DeviceTimer> GetRules(RuleGroup group)
    {
      var dailyCount = 0;
      var ruleCount = Rules.Count;

      foreach (var settings in SetpointScheduleDaily?.IterateHourly(SetpointVariable) ?? Enumerable.Empty<HourlyValues>())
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

      while (ruleCount > dailyCount)
      {
        var rule = Rules.ElementAt(dailyCount);
        // Skips timers that are already inactive and delete-stamped, so repeated runs don't
        // re-stamp them.
        if (rule.DeleteTimestamp == null || rule.IsActive)
        {
          yield return deactivate(rule);
        }
        dailyCount++;
      }
    }

    DeviceTimer generateRule(HourlyValues settings, DeviceTimer rule, RuleGroup group)
    {
      if (rule == null)
      {
        rule = new DeviceTimer();
      }

      rule.StartTime = settings.Start;
      rule.EndTime = settings.End;
      rule.IsActive = IsActive;
      // The name includes the window, for example "Mist 06:00:00-10:00:00" from TimeSpan
      // formatting.
      rule.DisplayName = $"{Name} {settings.Start}-{settings.End}";
      rule.SetpointOption = SetpointVariable;

      // Reset so that a reused timer that was deactivated becomes live again.
      rule.DeleteTimestamp = null;
      rule.DeleteIpAddress = "";
      rule.RuleGroupId = group.Id;
      rule.RuleGroup = group;

      // Previous device rows stay but are stamped deleted before the current settings are
      // appended.
      foreach (var r in rule.RuleDevices)
      {
        r.DeleteTimestamp = DateTime.UtcNow;
      }

      var first = true;
      foreach (var device in DeviceSettings)
      {
        // The first device setting lives on the timer itself; later ones become RuleDevice rows
        // that keep their offset.
        if (first)
        {
          rule.Device = device.Device;
          rule.DeviceId = device.DeviceId;
          rule.Throttle = device.Throttle;
          rule.BacnetValue = device.BacNetValue;

          first = false;
        }
        else
        {
          rule.RuleDevices.Add(new RuleDevice
          {
            TimerId = rule.Id,
            DeviceTimer = rule,
            DeviceId = device.DeviceId,
            Throttle = device.Throttle,
            BacnetValue = device.BacNetValue,
            SetPointOptions = device.SetpointVariables,
            SetPointOffset = device.SetpointOffset
          });
        }
      }

      return rule;
    }

    DeviceTimer deactivate(DeviceTimer rule)
    {
      rule.IsActive = false;
      rule.DeleteTimestamp = DateTime.UtcNow;

      return rule;
    }
  }
}
