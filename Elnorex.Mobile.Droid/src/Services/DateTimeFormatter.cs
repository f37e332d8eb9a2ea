/*
 * Formats times and dates with Android's locale-aware patterns and follows the device's 12- or
 * 24-hour setting. Each method builds a skeleton, lets GetBestDateTimePattern turn it into a
 * pattern for the default locale, and formats a Java Calendar built from the .NET value.
 */
using Android.App;
using Android.Text.Format;
using Elnorex.Services;
using Java.Util;
using System;
using System.Globalization;
using static Android.Icu.Text.DateTimePatternGenerator;
using Locale = Java.Util.Locale;
using Calendar = Java.Util.Calendar;

namespace Elnorex.Mobile.Droid.Services
{
    class DateTimeFormatter : IDateTimeFormatter
    {
        public string Format(DateTime dateTime)
        {
            // Only the time of day is used, placed on today's date. Seconds appear only when
            // nonzero, so 14:30:00 is shown without seconds.
            return DateFormat.Format(getTimePattern(dateTime.Second != 0), getCalendarFromTimeSpan(dateTime.TimeOfDay));
        }

        public string Format(TimeSpan timeSpan)
        {
            return DateFormat.Format(getTimePattern(timeSpan.Seconds != 0), getCalendarFromTimeSpan(timeSpan));
        }

        public string FormatLongDateTime(DateTime dateTime)
        {
            var calendar = Calendar.Instance;
            // Java months are zero-based, so December (12) becomes 11.
            calendar.Set(dateTime.Year, dateTime.Month - 1, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
            return DateFormat.Format(getLongDateTimePattern(), calendar);
        }

        private static Calendar getCalendarFromTimeSpan(TimeSpan date)
        {
            var now = DateTime.Today;
            var calendar = Calendar.Instance;
            // Any whole days in the TimeSpan are dropped; only Hours, Minutes and Seconds are
            // used.
            calendar.Set(now.Year, now.Month - 1, now.Day, date.Hours, date.Minutes, date.Seconds);
            return calendar;
        }

        private static string getLongDateTimePattern()
        {
            return DateFormat.GetBestDateTimePattern(Locale.Default, "MMMMdyyyy" + getTimeSkeleton(true));
        }

        private static string getTimePattern(bool includeSeconds)
        {
            return DateFormat.GetBestDateTimePattern(Locale.Default, getTimeSkeleton(includeSeconds));
        }

        /// <summary>
        /// H is the hour from 0 to 23, h is the hour from 1 to 12 with a for the AM/PM marker, m is
        /// minutes and s is seconds.
        /// </summary>
        private static string getTimeSkeleton(bool includeSeconds)
        {
            var is24Hour = DateFormat.Is24HourFormat(Android.App.Application.Context);
            string skeleton = null;
            if (is24Hour)
            {
                skeleton = includeSeconds ? "Hms" : "Hm";
            }
            else
            {
                skeleton = includeSeconds ? "hmsa" : "hma";
            }
            return skeleton;
        }
    }
}
