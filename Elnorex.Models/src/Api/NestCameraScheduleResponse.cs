/*
 * Camera snapshot schedule returned to clients; it is keyed by its own Id rather than by a
 * controller.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class NestCameraScheduleResponse
    {
        [Required]
        public Guid Id { get; set; }

        [Required]
        public string NestDeviceId { get; set; }

        [Required]
        public TimeSpan SnapshotTime { get; set; }
    }
}
