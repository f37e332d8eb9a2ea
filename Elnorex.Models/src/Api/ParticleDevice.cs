/*
 * Holds one device's settings as a plain model for DataAnnotations validation: an id, a
 * DeviceType, two optional decimals, and required lists of schedules, sensor triggers and timers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ParticleDevice
    {
        [Required] public Int32 id { get; set; }
        public DeviceType dt { get; set; }
        public decimal? dr { get; set; }
        public decimal? gph { get; set; }
        /// <summary>
        /// Required rejects a null list but accepts an empty one.
        /// </summary>
        [Required] public IList<ParticleDeviceSchedule> s { get; set; }
        [Required] public IList<ParticleDeviceSensorTrigger> st { get; set; }
        [Required] public IList<ParticleDeviceTimer> t { get; set; }
    }
}
