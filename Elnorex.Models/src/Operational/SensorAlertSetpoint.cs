/*
 * Stores an alert rule as a setpoint row: a decimal Threshold, an optional daily time window,
 * where to send notices, and links to a Blueprint, a SetpointTemplate and a SensorAlert.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class SensorAlertSetpoint : ApiEntity, ISetpointTemplate
    {
        public SensorAlertSetpoint()
        {
            // Push notifications start off; the assignment matches the bool default, so a new
            // alert notifies only through EmailAddresses until this is turned on.
            SendPushNotifications = false;
        }

        public decimal Threshold { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        public string GetMappingKey()
        {
            return $"{RelativeStartMinute}-{RelativeEndMinute}";
        }

        /// <summary>
        /// The whole address list is held in one string of at most 1024 characters.
        /// </summary>
        [MaxLength(1024)]
        public string EmailAddresses { get; set; }

        public bool SendPushNotifications { get; set; }

        public int? BlueprintId { get; set; }

        public virtual Blueprint Blueprint { get; set; }

        public int? SetpointId { get; set; }

        public virtual SetpointTemplate Setpoint { get; set; }

        public int? SensorAlertId { get; set; }

        public SensorAlert SensorAlert { get; set; }
    }
}
