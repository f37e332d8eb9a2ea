/*
 * Lists report choices per totalization group. Each group has an enum id, a display name and
 * options pairing a totalization type with an optional device, the same shape as the sensor report
 * options.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Reports
{
    public class TotalizationReportsAvailable
    {
        public TotalizationGroup TotalizationGroupId { get; set; }
        public string TotalizationGroupName { get; set; }
        public ICollection<TotalizationReportOptions> Reports { get; set; }
    }

    public class TotalizationReportOptions
    {
        public TotalizationType? TotalizationTypeId { get; set; }
        public string TotalizationTypeName { get; set; }
        public Guid? DeviceId { get; set; }
        public string DeviceName { get; set; }
    }
}
