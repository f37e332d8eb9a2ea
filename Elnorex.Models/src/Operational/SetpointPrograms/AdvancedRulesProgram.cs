/*
 * Groups schedule, sensor-trigger and timer programs for one room and container with shared device
 * settings, reference sensors and a daily setpoint schedule. It holds no logic of its own. The
 * child programs point back through AdvancedRulesProgramId and build their own rules from the
 * schedule. The constructor gives most collections empty lists so new items can be added before
 * anything is loaded.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Operational.SetpointPrograms
{
  public class AdvancedRulesProgram : ApiEntity
  {
    public string Name { get; set; }
    public EnvironmentControlType ControlType { get; set; }
    public SetpointVariables SetpointVariables { get; set; }
    public int SetpointScheduleDailyId { get; set; }
    public virtual SetpointScheduleDaily SetpointScheduleDaily { get; set; }

    public virtual ICollection<ProgramDeviceSetting> DeviceSettings { get; set; }
    public int RoomId { get; set; }
    public virtual Room Room { get; set; }
    public int ContainerId { get; set; }
    public virtual Container Container { get; set; }

    public virtual ICollection<ReferenceSensorEntity> ReferenceSensorEntities { get; set; }
    public virtual ICollection<ScheduleProgram> SchedulePrograms { get; set; }
    public virtual ICollection<SensorTriggerProgram> SensorTriggerPrograms { get; set; }
    public virtual ICollection<TimerProgram> TimerPrograms { get; set; }
    /// <summary>
    /// The constructor does not set this one, so it stays null until it is assigned or loaded.
    /// </summary>
    public virtual ICollection<CropRunConfiguration> CropRunConfigurations { get; set; }

    public AdvancedRulesProgram()
    {
      DeviceSettings = new List<ProgramDeviceSetting>();
      ReferenceSensorEntities = new List<ReferenceSensorEntity>();
      SchedulePrograms = new List<ScheduleProgram>();
      SensorTriggerPrograms = new List<SensorTriggerProgram>();
      TimerPrograms = new List<TimerProgram>();
    }

  }
}
