/*
 * Pairs sensor and totalization report option lists, held as public fields that start null.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Reports
{
    public class ReportsAvailable
    {
        public ICollection<SensorReportsAvailable> SensorReports;
        public ICollection<TotalizationReportsAvailable> TotalizationReports;
    }
}
