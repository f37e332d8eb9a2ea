using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Api
{
    public class CalibrationReportResponse
    {
        /// <summary>
        /// Name of Norrorex or Trolmaster controller
        /// </summary>
        public String ControllerName { get; set; }

        /// <summary>
        /// Name of the module device
        /// </summary>
        public String ModuleName { get; set; }

        /// <summary>
        /// Name of sensor that was calibrated
        /// </summary>
        public String SensorName { get; set; }

        /// <summary>
        /// Human readable name of the property that was changed.
        /// </summary>
        public String FieldName { get; set; }

        /// <summary>
        /// Old value
        /// </summary>
        public String OldValue { get; set; }

        /// <summary>
        /// New value
        /// </summary>
        public String NewValue { get; set; }
        /// <summary>
        /// Full name of the person who made calibration changes
        /// </summary>
        public String UserName { get; set; }
        /// <summary>
        /// IP address user was connected to when calibration change was made
        /// </summary>
        public String IpAddress { get; set; }
        /// <summary>
        /// Timestamp of when calibration change was made
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
