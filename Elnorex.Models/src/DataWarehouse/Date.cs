using System;

namespace Elnorex.Models.DataWarehouse
{
    /// <summary>
    /// Keys of the data warehouse's date and time dimensions: a date id is the day written as yyyyMMdd (20240131 for
    /// 31 January 2024), a time id the time of day written as HHmm (1430 for 14:30).
    /// </summary>
    public static class Date
    {
        public static int GetIdFromDateTime(DateTime dateTime)
        {
            return dateTime.Year * 10000 + dateTime.Month * 100 + dateTime.Day;
        }

        public static DateTime GetDateTimeFromId(int dateId)
        {
            return new DateTime(dateId / 10000, dateId / 100 % 100, dateId % 100);
        }

        public static DateTime GetDateTimeFromId(int dateId, int timeId)
        {
            return GetDateTimeFromId(dateId).AddHours(timeId / 100).AddMinutes(timeId % 100);
        }
    }
}
