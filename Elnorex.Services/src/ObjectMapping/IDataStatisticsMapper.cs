/*
 * Turns stored statistics rows into report chart data, either for a sensor type or for a
 * totalization type with an optional currency code, each shaped by a graph type. Each has an
 * overload that also takes a range: a start time, duration and minutes for sensors, or start and
 * end date ids for totalizations.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;
using Elnorex.Models.Reports;

namespace Elnorex.Services.ObjectMapping
{
    public interface IDataStatisticsMapper
    {
        ReportData GetReportSensorData(IEnumerable<ReportDataStatistics> reportSensorStatisticses, SensorType sensorType, GraphType graphType);

        ReportData GetReportSensorData(IEnumerable<ReportDataStatistics> reportSensorStatisticses, SensorType sensorType, GraphType graphType, DateTime startTime, int duration, int minutes);

        ReportData GetReportTotalizationData(IEnumerable<ReportDataStatistics> reportTotalizationStatisticses, TotalizationType totalizationType, GraphType graphType, string currencyCode = null);

        ReportData GetReportTotalizationData(IEnumerable<ReportDataStatistics> reportTotalizationStatisticses, TotalizationType totalizationType, GraphType graphType, int startDateId, int endDateId, string currencyCode = null);
    }
}
