using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A motor (a vent, a curtain) driven by two devices: one opens it, the other closes it, each run for its duration.
    /// </summary>
    public class MotorControl : ApiEntity
    {
        public TimeSpan OpenDuration { get; set; }

        public TimeSpan CloseDuration { get; set; }

        public virtual Device OpenDevice { get; set; }

        public virtual Device CloseDevice { get; set; }
    }
}
