using Elnorex.Models.Operational.SetpointPrograms;
using System;

namespace Elnorex.Models.Operational
{
    public class ReferenceSensorEntity : ApiEntity
    {
        public EnvironmentControlType ControlType { get; set; }

        //nav property
        public int SensorId { get; set; }
        public virtual Sensor Sensor { get; set; }

        //FK to Link Room.Id
        public int RoomId { get; set; }
        public virtual Room Room { get; set; }

        //FK to Link to ScheduleProgram
        public Nullable<int> ScheduleProgramId { get; set; }

        //nav property
        public virtual ScheduleProgram ScheduleProgram { get; set; }

        //FK to Link to Sensor setpoint program   (FK is to .Id)
        public Nullable<int> SensorTriggerProgramId { get; set; }
        //nav property
        public virtual SensorTriggerProgram SensorTriggerProgram { get; set; }


        //FK to Link to setpoint program   (FK is to .Id)
        public Nullable<int> AdvancedRulesProgramId { get; set; }
        //nav property
        public virtual AdvancedRulesProgram AdvancedRulesProgram { get; set; }
    }
}
