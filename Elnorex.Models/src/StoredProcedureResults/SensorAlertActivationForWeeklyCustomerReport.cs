/*
 * Plain data row for one sensor alert activation counted by week: controller and sensor names,
 * week number, activate and optional deactivate times, active minutes, and an IsMultiWeek value
 * held as a string.
 */
using System;

namespace Elnorex.Models.StoredProcedureResults
{
    public class SensorAlertActivationForWeeklyCustomerReport
    {
        public string Controller { get; set; }

        public string SensorName { get; set; }

        public int WeekNumber { get; set; }
        
        public DateTime ActivateTimestamp { get; set; }

        public DateTime? DeactivateTimestamp { get; set; }

        public int ActiveMinutes { get; set; }

        public string IsMultiWeek { get; set; }
    }
}
