/*
 * Plain data row for one sensor alert activation: organization, controller and sensor, the time
 * zone id, offset and daylight-saving flag, the comparison and threshold that fired, the day/night
 * option, and activate and deactivate times.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class SensorAlertActivationForCustomerReport
    {
        public string Organization { get; set; }

        public string Controller { get; set; }

        public string TimeZoneId { get; set; }

        public decimal TimeZoneOffset { get; set; }

        public bool TimeZoneObservesDaylightSaving { get; set; }

        public string Sensor { get; set; }

        public ParticleSensor ParticleSensor { get; set; }        

        public ComparisonType ComparisonType { get; set; }

        public decimal Threshold { get; set; }

        public DayNightOption DayNightOption { get; set; }

        public DateTime ActivateTimestamp { get; set; }

        /// <summary>
        /// Nullable, unlike ActivateTimestamp; null means no deactivate time was returned.
        /// </summary>
        public DateTime? DeactivateTimestamp { get; set; }

    }
}
