/*
 * Holds a facility page's data: current and previous wet and dry grams per square foot, plus lists
 * of modules, alerts, cultivars and room pages. Yield percentage changes and the module and alert
 * counts are not stored; they are worked out again from those values on every read. The
 * constructor starts every list empty, so the count properties work before any data is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Api.v2
{
    public class FacilityPageResponse
    {
        public FacilityPageResponse()
        {
            Alerts = new List<AlertSummaryResponse>();
            Cultivars = new List<ValueResponse>();
            RoomPages = new List<RoomPageResponse>();
            ModuleStatus = new List<ModuleSummaryResponse>();
        }
        public decimal CurrentDryGramsPerSqrft { get; set; }
        public decimal CurrentWetGramsPerSqrft { get; set; }
        public decimal PreviousDryGramsPerSqrft { get; set; }
        public decimal PreviousWetGramsPerSqrft { get; set; }
        /// <summary>
        /// Percentage change of current over previous wet yield, rounded to two decimals. It
        /// returns 0 when the previous figure is 0, which avoids a division by zero. Example:
        /// previous 200 and current 250 give (50 / 200) * 100 = 25.00.
        /// </summary>
        public decimal WetYieldPerformance
        {
            get
            {
                if (PreviousWetGramsPerSqrft == 0)
                {
                    return 0;
                }
                return Math.Round(((CurrentWetGramsPerSqrft - PreviousWetGramsPerSqrft) / PreviousWetGramsPerSqrft) * 100, 2);
            }
        }
        /// <summary>
        /// Same rule for dry yield, and a drop gives a negative result. Example: previous 200 and
        /// current 150 give -25.00.
        /// </summary>
        public decimal DryYieldPerformance
        {
            get
            {
                if (PreviousDryGramsPerSqrft == 0)
                {
                    return 0;
                }
                return Math.Round(((CurrentDryGramsPerSqrft - PreviousDryGramsPerSqrft) / PreviousDryGramsPerSqrft) * 100, 2);
            }
        }
        /// <summary>
        /// Counted from ModuleStatus on each read, so it follows later changes to the list.
        /// ModulesOnline plus ModulesOffline always equals ModuleStatus.Count.
        /// </summary>
        public int ModulesOnline
        {
            get
            {
                if (ModuleStatus.Count > 0) return ModuleStatus.Count(x => x.IsOnline);
                return 0;
            }
        }
        public int ModulesOffline
        {
            get
            {
                if (ModuleStatus.Count > 0) return ModuleStatus.Count(x => !x.IsOnline);
                return 0;
            }
        }
        public List<ModuleSummaryResponse> ModuleStatus { get; set; }
        /// <summary>
        /// Counts only alerts with IsActivated set. TotalAlerts counts every alert, so ActiveAlerts
        /// can never exceed TotalAlerts.
        /// </summary>
        public int ActiveAlerts
        {
            get
            {
                if (Alerts.Count() > 0) return Alerts.Count(x => x.IsActivated);
                return 0;
            }
        }
        public int TotalAlerts
        {
            get
            {
                return Alerts.Count();
            }
        }
        public List<AlertSummaryResponse> Alerts { get; set; }
        public List<ValueResponse> Cultivars { get; set; }
        public List<RoomPageResponse> RoomPages { get; set; }
    }
}
