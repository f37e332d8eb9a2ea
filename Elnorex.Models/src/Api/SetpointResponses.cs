using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// A blueprint's setpoint as a blueprint template lists it under its category: its place in the blueprint
    /// (start and end minute from the blueprint's start), its daily window, its active dates and its values.
    /// Each category has its own response type, so Generate returns that type.
    /// </summary>
    public abstract class SetpointTemplateResponse<TResponse> where TResponse : SetpointTemplateResponse<TResponse>, new()
    {
        public Guid Id { get; set; }
        public int RelativeStartMinute { get; set; }
        public int RelativeEndMinute { get; set; }
        public TimeSpan DayStart { get; set; }
        public TimeSpan DayEnd { get; set; }
        public DateTime? ActiveDateTimeBegin { get; set; }
        public DateTime? ActiveDateTimeEnd { get; set; }
        public Dictionary<string, string> Data { get; set; }

        public static TResponse Generate(Operational.SetpointTemplate setpoint)
        {
            return new TResponse
            {
                Id = setpoint.Guid,
                RelativeStartMinute = setpoint.RelativeStartMinute,
                RelativeEndMinute = setpoint.RelativeEndMinute,
                DayStart = setpoint.DayStart,
                DayEnd = setpoint.DayEnd,
                ActiveDateTimeBegin = setpoint.ActiveDateTimeBegin,
                ActiveDateTimeEnd = setpoint.ActiveDateTimeEnd,
                Data = setpoint.GetData()
            };
        }
    }

    public class AlertSetpointResponse : SetpointTemplateResponse<AlertSetpointResponse> { }

    public class EnvironmentSetpointResponse : SetpointTemplateResponse<EnvironmentSetpointResponse> { }

    public class IrrigationSetpointResponse : SetpointTemplateResponse<IrrigationSetpointResponse> { }

    public class LightSetPointResponse : SetpointTemplateResponse<LightSetPointResponse> { }

    public class UserTaskSetpointResponse : SetpointTemplateResponse<UserTaskSetpointResponse> { }
}
