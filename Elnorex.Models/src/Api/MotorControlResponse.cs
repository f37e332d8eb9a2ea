/*
 * Motor control as returned for a module, with its open and close devices and their durations.
 */
using System;

namespace Elnorex.Models.Api
{
    public class MotorControlResponse
    {
        public Guid ModuleId { get; set; }
        public Guid OpenDeviceId { get; set; }
        public TimeSpan OpenDuration { get; set; }
        public Guid CloseDeviceId { get; set; }
        public TimeSpan CloseDuration { get; set; }
    }
}
