/*
 * Extension methods for reporting periods. One converts a period to a bin string, one rounds a
 * timestamp down to the start of its day, and others pick a reporting period from a requested one
 * and the number of days covered. A period's integer value is used as seconds.
 * InferReportingPeriod fills in a missing period, LimitReportingPeriod coarsens fine periods over
 * long spans, and GetLowestAvailableReportingPeriod starts from the organization's data resolution
 * and then applies day thresholds.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Reports
{
    public static class ReportingPeriodExtentions
    {
        /// <summary>
        /// Gets the string representation of a reporting period used by the bin query string parameter.
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public static string ToBin(this ReportingPeriod period)
        {
            // For example, a period whose integer value is 600 gives "600s".
            return $"{(int)period}s";
        }
    }

    public static class DateTimeExtentions
    {
        /// <summary>
        /// Pads date down to start date of period.
        /// e.g. if period is day, it will return date at 00:00:00
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static DateTime ToPeriod(this DateTime dateTime, ReportingPeriod period)
        {
            // We only need to handle the day case as a special case
            // as 1 hour and 10 min will always default down so it will be accurate
            // without additional work
            if (period == ReportingPeriod.Day)
            {
                // The new value has DateTimeKind.Unspecified, whatever Kind the input had.
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            }
            return dateTime;
        }
    }

    public static class ReportingPeriodExtensions
    {
        public static ReportingPeriod InferReportingPeriod(this ReportingPeriod reportingPeriod, int noOfDays)
        {
            if (reportingPeriod == ReportingPeriod.None)
            {
                // Up to 14 days gives TenMinute, 15 to 28 days gives Hour, and more gives Day.
                // Zero or negative spans take the first branch, and an explicit period is returned
                // unchanged.
                if(noOfDays <= 14)
                {
                    return ReportingPeriod.TenMinute;
                }
                else if(noOfDays > 14 && noOfDays <= 28)
                {
                    return ReportingPeriod.Hour;
                }
                else
                {
                    return ReportingPeriod.Day;
                }
            }
            return reportingPeriod;
        }

        public static ReportingPeriod LimitReportingPeriod(this ReportingPeriod reportingPeriod, int noOfDays)
        {
            switch(reportingPeriod)
            {
                case ReportingPeriod.None:
                case ReportingPeriod.Minute:
                case ReportingPeriod.FiveMinute:
                case ReportingPeriod.TenMinute:
                    // Only None and the minute-level periods are adjusted. For example, FiveMinute
                    // becomes TenMinute over 20 days, Hour over 45 days and Day over 90 days. None
                    // within 14 days stays None.
                    if (noOfDays <= 14)
                    {
                        return reportingPeriod;
                    }
                    else if (noOfDays > 14 && noOfDays <= 30)
                    {
                        return ReportingPeriod.TenMinute;
                    }
                    else if (noOfDays > 30 && noOfDays <= 60)
                    {
                        return ReportingPeriod.Hour;
                    }
                    return ReportingPeriod.Day;                    
                // Any period not listed above passes through whatever the span.
                default:
                    return reportingPeriod;
            }
        }

        public static ReportingPeriod GetLowestAvailableReportingPeriod(this ReportingPeriod reportingPeriod, Container controller, double noOfDays)
        {
            // Requires controller.Customer.Organization to be reachable. A null link anywhere in
            // the chain throws NullReferenceException.
            var dataResolution = controller.Customer.Organization.DataResolution;
            // AllAvailable maps to None, and any resolution not listed falls back to TenMinute.
            ReportingPeriod lowestAvailablePeriod = dataResolution switch
            {
                DataResolution.OneHour => ReportingPeriod.Hour,
                DataResolution.TenMinute => ReportingPeriod.TenMinute,
                DataResolution.AllAvailable => ReportingPeriod.None,
                _ => ReportingPeriod.TenMinute,
            };

            return limitLowestReportingPeriod(lowestAvailablePeriod, noOfDays);
        }
        public static ReportingPeriod limitLowestReportingPeriod(ReportingPeriod reportingPeriod, double noOfDays)
        {
            // noOfDays is a double, so 14.5 days falls into the second band rather than the first.
            if (noOfDays <= 14)
            {
                return reportingPeriod;
            }
            else if (noOfDays > 14 && noOfDays <= 30)
            {
                // Relies on the enum's ordering. Periods at or above TenMinute are kept, and finer
                // ones are raised to TenMinute.
                if (reportingPeriod >= ReportingPeriod.TenMinute)
                {
                    return reportingPeriod;
                }
                else
                {
                    return ReportingPeriod.TenMinute;
                }
            }
            else if (noOfDays > 30 && noOfDays <= 60)
            {
                // Past 30 days the input period is ignored: 30 to 60 days always gives Hour and
                // more gives Day. For example, Day requested over 45 days becomes Hour.
                return ReportingPeriod.Hour;
            }

            return ReportingPeriod.Day;
        }
    }
}
