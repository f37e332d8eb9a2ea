/*
 * Request to create a motor control on a controller. One device opens and another closes, each
 * running for its own duration. Every field is required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class MotorControl
    {
        [Required]
        public Guid ControllerId { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public DeviceType DeviceType { get; set; }

        [Required]
        public Guid OpenDeviceId { get; set; }

        [Required]
        public TimeSpan OpenDuration { get; set; }

        [Required]
        public Guid CloseDeviceId { get; set; }

        [Required]
        public TimeSpan CloseDuration { get; set; }
    }
}
