using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational.Setpoint
{
    /// <summary>
    /// The setpoints that a blueprint (or a room's day/night settings) gives a rule group for one
    /// active period: its day start and end, ramps, transition and the value of each setpoint variable.
    /// </summary>
    public class SetpointConfigurationModel
    {
        public bool HasBlueprint { get; set; }

        public DateTime? BlueprintStartTime { get; set; }

        public DateTime? ActiveStartTime { get; set; }

        public DateTime? ActiveEndTime { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public int? RampUpTime { get; set; }

        public int? RampDownTime { get; set; }

        public SetpointTransitionType? TransitionType { get; set; }

        public IDictionary<SetpointVariables, decimal> Values { get; set; } = new Dictionary<SetpointVariables, decimal>();

        public decimal? GetValueBySetpoint(SetpointVariables setpointVariable)
        {
            return Values != null && Values.TryGetValue(setpointVariable, out var value) ? value : (decimal?)null;
        }
    }
}
