/*
 * Request to set a snapshot time for the Nest camera identified by NestDeviceId on a given
 * controller.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class NestCameraSchedule
    {
        [Required]
        public Guid ControllerId { get; set; }

        [Required]
        public string NestDeviceId { get; set; }

        [Required]
        public TimeSpan SnapshotTime { get; set; }
    }
}
