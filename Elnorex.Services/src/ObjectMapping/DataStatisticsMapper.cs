/*
 * Turns per-slot report statistics rows into chart-ready ReportData for sensor readings and for
 * totalization values, one series per grouping key. Every public method follows one pattern: set
 * the x-axis Timestamps, group the rows by location and device identity, build one
 * ReportDataSeries per group (or per group and period flag), fill totals and a percentage
 * difference, then return. Sensor values go through the injected ISensorReadingConverter for the
 * unit suffix and each numeric value, while totalization values are copied as they are with a
 * suffix from the type or a currency code. The private GetCSVDataPoints overloads turn rows into
 * comma-separated point strings, either one per row or one per fixed time slot. A graph type a
 * method does not handle returns null.
 */
using Elnorex.Models.Operational;
using Elnorex.Models.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services.ObjectMapping
{
    /// <summary>
    /// Keeps no state besides the converter, so one instance can serve any number of calls, and
    /// each call builds its own ReportData and series list.
    /// </summary>
    public class DataStatisticsMapper : IDataStatisticsMapper
    {
        /// <summary>
        /// Used for every sensor value and suffix, both in the public sensor methods and in the two
        /// unit-aware GetCSVDataPoints overloads; the totalization methods and the other overloads
        /// never call it.
        /// </summary>
        private readonly ISensorReadingConverter _sensorReadingConverter;

        public DataStatisticsMapper(ISensorReadingConverter sensorReadingConverter)
        {
            _sensorReadingConverter = sensorReadingConverter;
        }

        /// <summary>
        /// Builds sensor series whose x-axis is the distinct timestamps found in the input, for
        /// TimeSeries, Box and Bar graphs; any other graph type returns null. The input is
        /// enumerated many times, so a lazily built sequence is run again for each pass.
        /// </summary>
        public ReportData GetReportSensorData(IEnumerable<ReportDataStatistics> reportSensorStatisticses, SensorType sensorType, GraphType graphType)
        {
            var reportData = new ReportData();
            // Distinct keeps each timestamp once in first-seen order, so duplicate rows from
            // several sensors share one x value. Points built per row below are not matched
            // against these values.
            reportData.Timestamps = reportSensorStatisticses.Select(r => r.Timestamp).Distinct();

            var series = new List<ReportDataSeries>();

            // Unit and metric come from the first row that has an average and whose value prints
            // to a non-empty string, across the whole input rather than per group. If no row
            // qualifies they stay at their type's default, and every series and value below still
            // uses that one pair.
            UnitOfMeasure unitOfMeasure = reportSensorStatisticses.Where(rs => rs.AvgValue.HasValue).Select(rs => rs.UnitOfMeasure).FirstOrDefault(rs => !string.IsNullOrEmpty(rs.ToString()));
            DataPointMetric dataPointMetric = reportSensorStatisticses.Where(rs => rs.AvgValue.HasValue).Select(rs => rs.DataPointMetric).FirstOrDefault(rs => !string.IsNullOrEmpty(rs.ToString()));

            // percentDecimalPlaces is only ever used as the divisor 2 that turns the sum of the
            // two averages into their mean, and percentMax scales the ratio to a percentage.
            const int percentDecimalPlaces = 2;
            const int percentMax = 100;

            switch (graphType)
            {
                case GraphType.TimeSeries:
                    // Each distinct combination of room, module and sensor ids and names makes one
                    // group; two rows whose ids match but whose names differ fall into separate
                    // groups.
                    foreach (var reportDataStatisticsGroup in reportSensorStatisticses.GroupBy(r =>
                        new
                        {
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName
                        }))
                    {
                        #region Prev Period Calc

                        // prevAvg averages the group's non-null averages whose IsPrevPeriod is
                        // false, and currAvg does the same for rows whose flag is true.
                        // DefaultIfEmpty(0) makes an empty side average to 0, which later turns
                        // off the percentage.
                        var prevAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                        var prevAvg = prevAvgs.DefaultIfEmpty(0).Average();

                        var currAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                        var currAvg = currAvgs.DefaultIfEmpty(0).Average();

                        #endregion

                        // Splits the group by the period flag, so a sensor with rows in both
                        // periods gives two series, in the order the flags are first met, and a
                        // sensor with one period gives one.
                        foreach (var rsGroup in reportDataStatisticsGroup.GroupBy(rs => rs.IsPrevPeriod))
                        {
                            // Suffix converts the shared unit and metric first and then asks for
                            // the suffix of the converted unit. DataPoints hold one CSV string per
                            // row in this period, in input order.
                            ReportDataSeries reportDataSeries = new ReportDataSeries
                            {
                                SeriesName =  sensorType.ToDescription(),
                                RoomId = reportDataStatisticsGroup.Key.RoomId,
                                RoomName = reportDataStatisticsGroup.Key.RoomName,
                                ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                                ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                                SensorId = reportDataStatisticsGroup.Key.SensorId,
                                SensorName = reportDataStatisticsGroup.Key.SensorName,
                                Suffix = _sensorReadingConverter.GetSuffix(_sensorReadingConverter.GetConvertedUnitOfMeasure(unitOfMeasure, dataPointMetric)),
                                DataPoints = GetCSVDataPoints(rsGroup, unitOfMeasure, dataPointMetric),
                                IsPrevPeriod = rsGroup.Key
                            };

                            // If no row in this period has an average, Average and Min return null
                            // and .Value throws, as does any failure inside the converter. The
                            // empty catch then leaves TotalAvg, TotalMin and TotalMax unset while
                            // the series is still added.
                            try
                            {
                                // Min and Max are taken over MinValue and MaxValue but only on
                                // rows that have an average, so a row with a min or max and no
                                // average is not counted.
                                reportDataSeries.TotalAvg = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Average(pg => pg.AvgValue).Value, unitOfMeasure, dataPointMetric);
                                reportDataSeries.TotalMin = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Min(pg => pg.MinValue).Value, unitOfMeasure, dataPointMetric);
                                reportDataSeries.TotalMax = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Max(pg => pg.MaxValue).Value, unitOfMeasure, dataPointMetric);
                            }
                            catch { }

                            // Series for rows flagged as previous get the "Previous - " prefix on
                            // the sensor type description, so both period series of a sensor can
                            // be told apart.
                            if (rsGroup.Key == true)
                            {
                                reportDataSeries.SeriesName = "Previous - " + reportDataSeries.SeriesName;
                            }

                            if (rsGroup.Key == false)
                            {
                                // Only the series whose flag is false carries a percentage, and
                                // only when both averages are non-zero and their sum is not zero.
                                // Example: prevAvg 30, currAvg 20 gives (30 − 20) / ((30 + 20) /
                                // 2) × 100 = 10 / 25 × 100 = 40.
                                if (prevAvg != default(decimal) && currAvg != default(decimal) && prevAvg + currAvg != default(decimal))
                                {
                                    reportDataSeries.PercentageDiff = ((prevAvg - currAvg) / ((prevAvg + currAvg) / percentDecimalPlaces)) * percentMax;
                                }
                            }

                            series.Add(reportDataSeries);
                        }
                    }

                    reportData.Series = series;

                    return reportData;
                // Box graphs add IsDaytime to the grouping key, giving up to two series per
                // sensor, one per value of that flag. Rows of both periods are mixed in one series
                // and no percentage is computed.
                case GraphType.Box:
                    foreach (var reportDataStatisticsGroup in reportSensorStatisticses.GroupBy(r =>
                        new
                        {
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName,
                            r.IsDaytime
                        }))
                    {
                        // Each point here comes from a row of this sensor and daytime flag, in
                        // input order, with values converted through the shared unit and metric.
                        var reportDataSeries = new ReportDataSeries
                        {
                            SeriesName = sensorType.ToDescription(),
                            RoomId = reportDataStatisticsGroup.Key.RoomId,
                            RoomName = reportDataStatisticsGroup.Key.RoomName,
                            ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                            ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                            SensorId = reportDataStatisticsGroup.Key.SensorId,
                            SensorName = reportDataStatisticsGroup.Key.SensorName,
                            Suffix = _sensorReadingConverter.GetSuffix(_sensorReadingConverter.GetConvertedUnitOfMeasure(unitOfMeasure, dataPointMetric)),
                            DataPoints = GetCSVDataPoints(reportDataStatisticsGroup, unitOfMeasure, dataPointMetric)
                        };

                        // Totals span every row of the group with an average, regardless of
                        // period; an empty or failing case leaves them unset, as in the
                        // time-series branch.
                        try
                        {
                            reportDataSeries.TotalAvg = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(r => r.AvgValue.HasValue).Average(pg => pg.AvgValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMin = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(r => r.AvgValue.HasValue).Min(pg => pg.MinValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMax = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(r => r.AvgValue.HasValue).Max(pg => pg.MaxValue).Value, unitOfMeasure, dataPointMetric);
                        }
                        catch { }

                        series.Add(reportDataSeries);
                    }

                    reportData.Series = series;

                    return reportData;
                // Bar graphs give exactly one series per sensor, without DataPoints or
                // IsPrevPeriod, and their totals use only rows whose IsPrevPeriod is false.
                case GraphType.Bar:
                    foreach (var reportDataStatisticsGroup in reportSensorStatisticses.GroupBy(r =>
                        new
                        {
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName
                        }))
                    {
                        #region Prev Period Calc

                        var prevAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                        var prevAvg = prevAvgs.DefaultIfEmpty(0).Average();

                        var currAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                        var currAvg = currAvgs.DefaultIfEmpty(0).Average();

                        #endregion

                        // No DataPoints are assigned here; a bar carries only its totals, suffix
                        // and the percentage below.
                        var reportDataSeries = new ReportDataSeries
                        {
                            SeriesName = sensorType.ToDescription(),
                            RoomId = reportDataStatisticsGroup.Key.RoomId,
                            RoomName = reportDataStatisticsGroup.Key.RoomName,
                            ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                            ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                            SensorId = reportDataStatisticsGroup.Key.SensorId,
                            SensorName = reportDataStatisticsGroup.Key.SensorName,
                            Suffix = _sensorReadingConverter.GetSuffix(_sensorReadingConverter.GetConvertedUnitOfMeasure(unitOfMeasure, dataPointMetric))
                        };

                        // When the group has no flag-false row with an average, the .Value call
                        // throws and the catch leaves all three totals unset.
                        try
                        {
                            reportDataSeries.TotalAvg = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Average(rs => rs.AvgValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMin = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Min(pg => pg.MinValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMax = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Max(pg => pg.MaxValue).Value, unitOfMeasure, dataPointMetric);
                        }
                        catch { }

                        // Same rule and formula as the time-series branch, applied to the single
                        // bar series since there is no per-period split.
                        if (prevAvg != default(decimal) && currAvg != default(decimal) && prevAvg + currAvg != default(decimal))
                        {
                            reportDataSeries.PercentageDiff = ((prevAvg - currAvg) / ((prevAvg + currAvg) / percentDecimalPlaces)) * percentMax;
                        }

                        series.Add(reportDataSeries);
                    }

                    reportData.Series = series;

                    return reportData;
            }

            // Reached only for a graph type none of the cases handles.
            return null;
        }

        /// <summary>
        /// Builds time-series sensor data on a fixed grid of time slots, so every series has
        /// exactly one point per slot even where rows are missing. Only GraphType.TimeSeries is
        /// handled; any other type returns null.
        /// </summary>
        public ReportData GetReportSensorData(IEnumerable<ReportDataStatistics> reportSensorStatisticses, SensorType sensorType, GraphType graphType, DateTime startTime, int duration, int minutes)
        {
            const int percentDecimalPlaces = 2;
            const int percentMax = 100;

            var timeSeries = new List<DateTime?>();

            // The grid starts at startTime and steps by minutes while strictly below startTime
            // plus duration minutes. Example: duration 60 and minutes 15 give slots at +0, +15,
            // +30 and +45, four in all; the end point is excluded.
            for (DateTime dt = startTime; dt < startTime.AddMinutes(duration); dt = dt.AddMinutes(minutes))
            {
                timeSeries.Add(dt);
            }

            var reportData = new ReportData();
            // The same list instance is later handed to GetCSVDataPoints, so the axis and every
            // series' points follow one slot order and length.
            reportData.Timestamps = timeSeries.AsEnumerable();

            var series = new List<ReportDataSeries>();

            // Unit and metric are chosen once from the whole input, exactly as in the first
            // overload.
            UnitOfMeasure unitOfMeasure = reportSensorStatisticses.Where(rs => rs.AvgValue.HasValue).Select(rs => rs.UnitOfMeasure).FirstOrDefault(rs => !string.IsNullOrEmpty(rs.ToString()));
            DataPointMetric dataPointMetric = reportSensorStatisticses.Where(rs => rs.AvgValue.HasValue).Select(rs => rs.DataPointMetric).FirstOrDefault(rs => !string.IsNullOrEmpty(rs.ToString()));

            // The grouping, period averages, totals, prefix and percentage below repeat the first
            // overload's time-series branch; only the point building differs.
            if (graphType == GraphType.TimeSeries)
            {
                foreach (var reportDataStatisticsGroup in reportSensorStatisticses.GroupBy(r =>
                    new
                    {
                        r.RoomId,
                        r.RoomName,
                        r.ModuleId,
                        r.ModuleName,
                        r.SensorId,
                        r.SensorName
                    }))
                {
                    #region Prev Period Calc

                    var prevAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                    var prevAvg = prevAvgs.DefaultIfEmpty(0).Average();

                    var currAvgs = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.AvgValue.HasValue).Select(rs => rs.AvgValue);
                    var currAvg = currAvgs.DefaultIfEmpty(0).Average();

                    #endregion

                    // Each period group is laid over the whole grid, so a period with rows on only
                    // some slots gets empty point strings for the rest.
                    foreach (var rsGroup in reportDataStatisticsGroup.GroupBy(rs => rs.IsPrevPeriod))
                    {
                        // Passing timeSeries picks the slot-aligned overload, which converts
                        // values and writes an empty point for any slot without a matching row or
                        // average.
                        ReportDataSeries reportDataSeries = new ReportDataSeries
                        {
                            SeriesName =  sensorType.ToDescription(),
                            RoomId = reportDataStatisticsGroup.Key.RoomId,
                            RoomName = reportDataStatisticsGroup.Key.RoomName,
                            ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                            ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                            SensorId = reportDataStatisticsGroup.Key.SensorId,
                            SensorName = reportDataStatisticsGroup.Key.SensorName,
                            Suffix = _sensorReadingConverter.GetSuffix(_sensorReadingConverter.GetConvertedUnitOfMeasure(unitOfMeasure, dataPointMetric)),
                            DataPoints = GetCSVDataPoints(rsGroup, unitOfMeasure, dataPointMetric, timeSeries),
                            IsPrevPeriod = rsGroup.Key
                        };

                        // An exception here, from an empty group or from the converter, leaves the
                        // three totals unset without dropping the series.
                        try
                        {
                            reportDataSeries.TotalAvg = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Average(pg => pg.AvgValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMin = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Min(pg => pg.MinValue).Value, unitOfMeasure, dataPointMetric);
                            reportDataSeries.TotalMax = _sensorReadingConverter.GetGroupedConvertedValue(rsGroup.Where(r => r.AvgValue.HasValue).Max(pg => pg.MaxValue).Value, unitOfMeasure, dataPointMetric);
                        }
                        catch { }

                        if (rsGroup.Key == true)
                        {
                            reportDataSeries.SeriesName = "Previous - " + reportDataSeries.SeriesName;
                        }

                        if (rsGroup.Key == false)
                        {
                            // Example: prevAvg 12 and currAvg 8 give (12 − 8) / (20 / 2) × 100 =
                            // 40; if either average is 0 the property is left unset.
                            if (prevAvg != default(decimal) && currAvg != default(decimal) && prevAvg + currAvg != default(decimal))
                            {
                                reportDataSeries.PercentageDiff = ((prevAvg - currAvg) / ((prevAvg + currAvg) / percentDecimalPlaces)) * percentMax;
                            }
                        }

                        series.Add(reportDataSeries);
                    }
                }

                reportData.Series = series;

                return reportData;
            }

            // Returned for every graph type other than TimeSeries.
            return null;
        }

        /// <summary>
        /// Builds totalization series for TimeSeries, Bar and Gauge graphs, with the x-axis being
        /// the distinct input timestamps. Values are used raw, without the sensor converter, and
        /// any other graph type returns null.
        /// </summary>
        public ReportData GetReportTotalizationData(IEnumerable<ReportDataStatistics> reportTotalizationStatisticses, TotalizationType totalizationType, GraphType graphType, string currencyCode = null)
        {
            const int percentDecimalPlaces = 2;
            const int percentMax = 100;

            var reportData = new ReportData();
            reportData.Timestamps = reportTotalizationStatisticses.Select(r => r.Timestamp).Distinct();

            var series = new List<ReportDataSeries>();

            // The totalization type gives the default suffix; a non-empty currencyCode replaces it
            // for every series of this call.
            var suffix = totalizationType.GetSuffix();
            if (!string.IsNullOrEmpty(currencyCode))
            {
                suffix = currencyCode;
            }

            switch (graphType)
            {
                case GraphType.TimeSeries:
                    // Totalization groups also key on controller and device ids and names, so the
                    // same sensor under two devices gives separate series.
                    foreach (var reportDataStatisticsGroup in reportTotalizationStatisticses.GroupBy(r =>
                        new
                        {
                            r.ControllerId,
                            r.ControllerName,
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName,
                            r.DeviceId,
                            r.DeviceName
                        }))
                    {
                        #region Prev Period Calc

                        // In this branch each period's figure is the largest non-null SumValue,
                        // not a total; an empty side becomes 0 through DefaultIfEmpty and turns
                        // the percentage off.
                        var prevSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var prevSum = prevSums.DefaultIfEmpty(0).Max();

                        var currSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var currSum = currSums.DefaultIfEmpty(0).Max();

                        #endregion

                        // As with sensor series, rows of each period flag become their own series
                        // and the previous one gets the name prefix.
                        foreach (var rsGroup in reportDataStatisticsGroup.GroupBy(rs => rs.IsPrevPeriod))
                        {
                            // DataPoints use the raw overload, one string per row in input order.
                            // TotalSum is the largest non-null SumValue in this period, and null
                            // when the period has none, because Max over nullables returns null
                            // for an empty sequence.
                            ReportDataSeries reportDataSeries = new ReportDataSeries
                            {
                                SeriesName = totalizationType.GetGroupName(),
                                Suffix = suffix,
                                ControllerId = reportDataStatisticsGroup.Key.ControllerId,
                                ControllerName = reportDataStatisticsGroup.Key.ControllerName,
                                RoomId = reportDataStatisticsGroup.Key.RoomId,
                                RoomName = reportDataStatisticsGroup.Key.RoomName,
                                ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                                ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                                SensorId = reportDataStatisticsGroup.Key.SensorId,
                                SensorName = reportDataStatisticsGroup.Key.SensorName,
                                DeviceId = reportDataStatisticsGroup.Key.DeviceId,
                                DeviceName = reportDataStatisticsGroup.Key.DeviceName,
                                DataPoints = GetCSVDataPoints(rsGroup),
                                IsPrevPeriod = rsGroup.Key,
                                TotalSum = rsGroup.Where(rs => rs.SumValue.HasValue).Max(rs => rs.SumValue)
                            };

                            if (rsGroup.Key == true)
                            {
                                reportDataSeries.SeriesName = "Previous - " + reportDataSeries.SeriesName;
                            }

                            if (rsGroup.Key == false)
                            {
                                // Unlike the sensor branches there is no check that the two sums
                                // do not add to zero. Example: prevSum 300 and currSum 200 give
                                // 100 / 250 × 100 = 40.
                                if (prevSum != default(decimal) && currSum != default(decimal))
                                {
                                    reportDataSeries.PercentageDiff = ((prevSum - currSum)/ ((prevSum + currSum) / percentDecimalPlaces)) * percentMax;
                                }
                            }

                            series.Add(reportDataSeries);
                        }
                    }

                    reportData.Series = series;

                    return reportData;
                // Bar totalization gives one series per group; unlike the time-series branch, both
                // period figures are sums of SumValue rather than maxima.
                case GraphType.Bar:
                    foreach (var reportDataStatisticsGroup in reportTotalizationStatisticses.GroupBy(r =>
                        new
                        {
                            r.ControllerId,
                            r.ControllerName,
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName,
                            r.DeviceId,
                            r.DeviceName
                        }))
                    {
                        #region Prev Period Calc

                        // Sum adds every non-null SumValue of the side; the DefaultIfEmpty(0)
                        // keeps an empty side at 0, which matches Sum's own empty result.
                        var prevSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var prevSum = prevSums.DefaultIfEmpty(0).Sum();

                        var currSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var currSum = currSums.DefaultIfEmpty(0).Sum();

                        #endregion

                        // Both the points and TotalSum use only rows whose IsPrevPeriod is false.
                        // Sum over nullable values skips nulls and gives 0 when none remain.
                        var reportDataSeries = new ReportDataSeries
                        {
                            SeriesName = totalizationType.GetGroupName(),
                            Suffix = suffix,
                            ControllerId = reportDataStatisticsGroup.Key.ControllerId,
                            ControllerName = reportDataStatisticsGroup.Key.ControllerName,
                            RoomId = reportDataStatisticsGroup.Key.RoomId,
                            RoomName = reportDataStatisticsGroup.Key.RoomName,
                            ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                            ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                            SensorId = reportDataStatisticsGroup.Key.SensorId,
                            SensorName = reportDataStatisticsGroup.Key.SensorName,
                            DeviceId = reportDataStatisticsGroup.Key.DeviceId,
                            DeviceName = reportDataStatisticsGroup.Key.DeviceName,
                            DataPoints = GetCSVDataPoints(reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false)),
                            TotalSum = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Sum(rs => rs.SumValue)
                        };

                        // Sets TotalSum to a plain 0 when the group has no flag-false rows at all,
                        // so a bar that has only rows of the other period still shows zero.
                        if (!reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false).Any())
                        {
                            reportDataSeries.TotalSum = 0;
                        }

                        // Example: sums 150 and 50 give (150 − 50) / (200 / 2) × 100 = 100; either
                        // sum being 0 leaves the percentage unset.
                        if (prevSum != default(decimal) && currSum != default(decimal))
                        {
                            reportDataSeries.PercentageDiff = ((prevSum - currSum)/ ((prevSum + currSum) / percentDecimalPlaces)) * percentMax;
                        }

                        series.Add(reportDataSeries);
                    }

                    reportData.Series = series;

                    return reportData;
                // Gauge series take the largest flag-false SumValue as their single figure and
                // carry no DataPoints.
                case GraphType.Gauge:
                    foreach (var reportDataStatisticsGroup in reportTotalizationStatisticses.GroupBy(r =>
                        new
                        {
                            r.ControllerId,
                            r.ControllerName,
                            r.RoomId,
                            r.RoomName,
                            r.ModuleId,
                            r.ModuleName,
                            r.SensorId,
                            r.SensorName,
                            r.DeviceId,
                            r.DeviceName
                        }))
                    {
                        #region Prev Period Calc

                        // As in the time-series branch, each period's figure here is its largest
                        // non-null SumValue, with 0 for an empty side.
                        var prevSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var prevSum = prevSums.DefaultIfEmpty(0).Max();

                        var currSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                        var currSum = currSums.DefaultIfEmpty(0).Max();

                        #endregion

                        // Max over nullable values gives null when no flag-false row has a
                        // SumValue.
                        var reportDataSeries = new ReportDataSeries
                        {
                            SeriesName = totalizationType.GetGroupName(),
                            Suffix = suffix,
                            ControllerId = reportDataStatisticsGroup.Key.ControllerId,
                            ControllerName = reportDataStatisticsGroup.Key.ControllerName,
                            RoomId = reportDataStatisticsGroup.Key.RoomId,
                            RoomName = reportDataStatisticsGroup.Key.RoomName,
                            ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                            ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                            SensorId = reportDataStatisticsGroup.Key.SensorId,
                            SensorName = reportDataStatisticsGroup.Key.SensorName,
                            DeviceId = reportDataStatisticsGroup.Key.DeviceId,
                            DeviceName = reportDataStatisticsGroup.Key.DeviceName,
                            TotalSum = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Max(rs => rs.SumValue)
                        };

                        // When the group has no flag-false rows, the null from Max is replaced by
                        // 0. If such rows exist but all their SumValue entries are null, this
                        // check does not apply and TotalSum stays null.
                        if (!reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false).Any())
                        {
                            reportDataSeries.TotalSum = 0;
                        }

                        // Same percentage rule as the bar branch, applied to the two maxima.
                        if (prevSum != default(decimal) && currSum != default(decimal))
                        {
                            reportDataSeries.PercentageDiff = ((prevSum - currSum)/ ((prevSum + currSum) / percentDecimalPlaces)) * percentMax;
                        }

                        series.Add(reportDataSeries);
                    }

                    reportData.Series = series;

                    return reportData;
            }

            // Reached for any graph type other than TimeSeries, Bar or Gauge.
            return null;
        }

        /// <summary>
        /// Builds bar totalization data on a daily grid from startDateId to endDateId, both
        /// included, with one point per day for each series. Only GraphType.Bar is handled; any
        /// other type returns null.
        /// </summary>
        public ReportData GetReportTotalizationData(IEnumerable<ReportDataStatistics> reportTotalizationStatisticses, TotalizationType totalizationType, GraphType graphType, int startDateId, int endDateId, string currencyCode = null)
        {
            const int percentDecimalPlaces = 2;
            const int percentMax = 100;

            var suffix = totalizationType.GetSuffix();
            if (!string.IsNullOrEmpty(currencyCode))
            {
                suffix = currencyCode;
            }

            var timeSeries = new List<DateTime?>();

            // Each date id is turned into a DateTime through Date.GetDateTimeFromId, and the loop
            // steps one day at a time while at or before the end. Example: ids for the 1st and the
            // 3rd of a month give three slots; an end before the start gives none.
            for (DateTime dt = Elnorex.Models.DataWarehouse.Date.GetDateTimeFromId(startDateId); dt <= Elnorex.Models.DataWarehouse.Date.GetDateTimeFromId(endDateId); dt = dt.AddDays(1))
            {
                timeSeries.Add(dt);
            }

            var reportData = new ReportData();
            reportData.Timestamps = timeSeries.AsEnumerable();

            var series = new List<ReportDataSeries>();

            // Everything in this branch repeats the bar branch of the earlier overload, except
            // that the points are aligned to the daily grid.
            if (graphType == GraphType.Bar)
            {
                foreach (var reportDataStatisticsGroup in reportTotalizationStatisticses.GroupBy(r =>
                    new
                    {
                        r.ControllerId,
                        r.ControllerName,
                        r.RoomId,
                        r.RoomName,
                        r.ModuleId,
                        r.ModuleName,
                        r.SensorId,
                        r.SensorName,
                        r.DeviceId,
                        r.DeviceName
                    }))
                {
                    #region Prev Period Calc

                    var prevSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                    var prevSum = prevSums.DefaultIfEmpty(0).Sum();

                    var currSums = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == true && rs.SumValue.HasValue).Select(rs => rs.SumValue);
                    var currSum = currSums.DefaultIfEmpty(0).Sum();

                    #endregion

                    // Flag-false rows are laid over the daily slots, so days without a row get an
                    // empty six-field point instead of being skipped.
                    var reportDataSeries = new ReportDataSeries
                    {
                        SeriesName = totalizationType.GetGroupName(),
                        Suffix = suffix,
                        ControllerId = reportDataStatisticsGroup.Key.ControllerId,
                        ControllerName = reportDataStatisticsGroup.Key.ControllerName,
                        RoomId = reportDataStatisticsGroup.Key.RoomId,
                        RoomName = reportDataStatisticsGroup.Key.RoomName,
                        ModuleId = reportDataStatisticsGroup.Key.ModuleId,
                        ModuleName = reportDataStatisticsGroup.Key.ModuleName,
                        SensorId = reportDataStatisticsGroup.Key.SensorId,
                        SensorName = reportDataStatisticsGroup.Key.SensorName,
                        DeviceId = reportDataStatisticsGroup.Key.DeviceId,
                        DeviceName = reportDataStatisticsGroup.Key.DeviceName,
                        DataPoints = GetCSVDataPoints(reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false), timeSeries),
                        TotalSum = reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false && rs.SumValue.HasValue).Sum(rs => rs.SumValue)
                    };

                    // Gives an explicit 0 total when the group contains only rows of the other
                    // period.
                    if (!reportDataStatisticsGroup.Where(rs => rs.IsPrevPeriod == false).Any())
                    {
                        reportDataSeries.TotalSum = 0;
                    }

                    if (prevSum != default(decimal) && currSum != default(decimal))
                    {
                        reportDataSeries.PercentageDiff = ((prevSum - currSum)/ ((prevSum + currSum) / percentDecimalPlaces)) * percentMax;
                    }

                    series.Add(reportDataSeries);
                }

                reportData.Series = series;

                return reportData;
            }

            return null;
        }

        /// <summary>
        /// Writes one raw point per row, in input order, with six fields: average, min, max, sum,
        /// daytime flag and count. Used by the time-series and bar totalization branches that do
        /// not align to a grid.
        /// </summary>
        private List<string> GetCSVDataPoints(IEnumerable<ReportDataStatistics> reportDataStatistics)
        {
            var dataPoints = new List<string>();

            foreach (var reportDataStatistic in reportDataStatistics)
            {
                // ToString on a null nullable yields an empty string, so a missing value becomes
                // an empty field and the point still has exactly five commas. Example: avg 4, min
                // null, max 9, sum null gives "4,,9,," then the flag and the count.
                var dataPoint = reportDataStatistic.AvgValue.ToString() + "," +
                                reportDataStatistic.MinValue.ToString() + "," +
                                reportDataStatistic.MaxValue.ToString() + "," +
                                reportDataStatistic.SumValue.ToString() + "," +
                                reportDataStatistic.IsDaytime.ToString() + "," +
                                reportDataStatistic.Count.ToString();

                dataPoints.Add(dataPoint);
            }

            return dataPoints;
        }

        /// <summary>
        /// Writes one point per row with average, min and max converted through the unit and
        /// metric, leaving the sum field always empty. Used by the sensor branches that do not
        /// align to a grid.
        /// </summary>
        private List<string> GetCSVDataPoints(IEnumerable<ReportDataStatistics> reportDataStatistics, UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric)
        {
            var dataPoints = new List<string>();

            foreach (var reportDataStatistic in reportDataStatistics)
            {
                string dataPoint;

                // A row without an average keeps only its daytime flag and count; the four leading
                // commas leave avg, min, max and sum empty, so the field count stays six.
                if (!reportDataStatistic.AvgValue.HasValue)
                {
                    dataPoint = ",,,," + reportDataStatistic.IsDaytime.ToString() + "," + reportDataStatistic.Count.ToString();
                }
                else
                {
                    // Min and max are read with .Value once the average exists, so a row that has
                    // an average also needs both bounds or this line throws. The ",," after max
                    // leaves the sum field empty.
                    dataPoint = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.AvgValue.Value, unitOfMeasure, dataPointMetric).ToString() + "," +
                                   _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.MinValue.Value, unitOfMeasure, dataPointMetric).ToString() + "," +
                                   _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.MaxValue.Value, unitOfMeasure, dataPointMetric).ToString() + ",," +
                                   reportDataStatistic.IsDaytime.ToString() + "," +
                                   reportDataStatistic.Count.ToString();
                }

                dataPoints.Add(dataPoint);
            }

            return dataPoints;
        }

        /// <summary>
        /// Writes one raw point per time slot, in slot order, so the result has exactly as many
        /// entries as timeSeries. Rows whose timestamp is not a slot are left out.
        /// </summary>
        private List<string> GetCSVDataPoints(IEnumerable<ReportDataStatistics> reportDataStatistics, List<DateTime?> timeSeries)
        {
            var dataPoints = new List<string>();

            foreach (var timestamp in timeSeries)
            {
                string dataPoint;

                // Finds the first row whose timestamp equals the slot, searching the whole
                // sequence again for each slot; later rows with the same timestamp are never used.
                var reportDataStatistic = reportDataStatistics.Where(rs => rs.Timestamp == timestamp).FirstOrDefault();

                if (reportDataStatistic == null)
                {
                    // Six empty fields keep a slot with no row the same width as a filled point.
                    dataPoint = ",,,,,";
                }
                else
                {
                    dataPoint = reportDataStatistic.AvgValue.ToString() + "," +
                                    reportDataStatistic.MinValue.ToString() + "," +
                                    reportDataStatistic.MaxValue.ToString() + "," +
                                    reportDataStatistic.SumValue.ToString() + "," +
                                    reportDataStatistic.IsDaytime.ToString() + "," +
                                    reportDataStatistic.Count.ToString();
                }

                dataPoints.Add(dataPoint);
            }

            return dataPoints;
        }

        /// <summary>
        /// Slot-aligned counterpart of the converting overload, used by the second sensor method so
        /// each series has exactly one point per grid slot.
        /// </summary>
        private List<string> GetCSVDataPoints(IEnumerable<ReportDataStatistics> reportDataStatistics, UnitOfMeasure unitOfMeasure, DataPointMetric dataPointMetric, List<DateTime?> timeSeries)
        {
            var dataPoints = new List<string>();

            foreach (var timestamp in timeSeries)
            {
                string dataPoint;

                var reportDataStatistic = reportDataStatistics.Where(rs => rs.Timestamp == timestamp).FirstOrDefault();

                // A slot with no matching row, or whose row has no average, gets all six fields
                // empty. Unlike the per-row converting overload, the daytime flag and count are
                // dropped here.
                if (reportDataStatistic == null || !reportDataStatistic.AvgValue.HasValue)
                {
                    dataPoint = ",,,,,";
                }
                else
                {
                    // Same conversion as the per-row overload: the first matching row's avg, min
                    // and max go through the converter, then the sum field stays empty, followed
                    // by the daytime flag and the count.
                    dataPoint = _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.AvgValue.Value, unitOfMeasure, dataPointMetric).ToString() + "," +
                                _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.MinValue.Value, unitOfMeasure, dataPointMetric).ToString() + "," +
                                _sensorReadingConverter.GetGroupedConvertedValue(reportDataStatistic.MaxValue.Value, unitOfMeasure, dataPointMetric).ToString() + ",," +
                                reportDataStatistic.IsDaytime.ToString() + "," +
                                reportDataStatistic.Count.ToString();
                }

                dataPoints.Add(dataPoint);
            }

            return dataPoints;
        }
    }
}
