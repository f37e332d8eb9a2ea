/*
 * One device's part in a program: a base throttle percentage, a BACnet value, the setpoint
 * variable it follows and an offset. The nullable program ids let a row belong to a schedule,
 * timer, sensor-trigger or advanced program.
 */
namespace Elnorex.Models.Operational.SetpointPrograms
{
  public class ProgramDeviceSetting : ApiEntity
  {
    public byte? Throttle { get; set; }
    public string BacNetValue { get; set; }
    public SetpointVariables SetpointVariables { get; set; }
    /// <summary>
    /// ScheduleProgram adds this to the segment value only for the first device of a rule.
    /// </summary>
    public decimal SetpointOffset { get; set; }

    public int DeviceId { get; set; }
    public virtual Device Device { get; set; }

    public int? ScheduleProgramId { get; set; }
    public virtual ScheduleProgram ScheduleProgram { get; set; }

    public int? TimerProgramId { get; set; }
    public virtual TimerProgram TimerProgram { get; set; }

    public int? SensorTriggerProgramId { get; set; }
    public virtual SensorTriggerProgram SensorTriggerProgram { get; set; }

    public int? AdvancedRulesProgramId { get; set; }
    public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }
  }
}
