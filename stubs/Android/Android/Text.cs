// Stands in for Android: Android.Text.Format.DateFormat and Android.Icu.Text.DateTimePatternGenerator of Mono.Android
// (Java date patterns, built and formatted from the .NET culture of the locale).
using System;
using System.Globalization;
using System.Text;
using Android.Content;
using Java.Util;
using Calendar = Java.Util.Calendar;

namespace Android.Icu.Text
{
    /// <summary>Builds a locale's pattern for a skeleton of fields (e.g. "hma", "Hms", "MMMMdyyyyHms").</summary>
    public class DateTimePatternGenerator : Java.Lang.Object
    {
        readonly DateTimeFormatInfo format;

        DateTimePatternGenerator(Locale locale)
        {
            format = locale.Culture.DateTimeFormat;
        }

        public static DateTimePatternGenerator GetInstance(Locale locale) => new DateTimePatternGenerator(locale);

        /// <summary>
        /// Unlike Android, which builds a pattern for each field the skeleton names, this only
        /// checks whether the skeleton has a date field (y, M or d) and an hour field; any date
        /// skeleton gives the culture's whole long date without its weekday.
        /// </summary>
        public string GetBestPattern(string skeleton)
        {
            var date = skeleton.IndexOfAny(new[] { 'y', 'M', 'd' }) >= 0 ? LongDateWithoutWeekday().Replace('"', '\'') : null;
            var time = skeleton.IndexOfAny(new[] { 'H', 'h' }) >= 0 ? Time(skeleton).Replace("tt", "a").Replace("t", "a") : null;
            return date != null && time != null ? date + " " + time : date ?? time ?? "";
        }

        string LongDateWithoutWeekday()
        {
            var pattern = format.LongDatePattern;
            var weekday = pattern.IndexOf("dddd", StringComparison.Ordinal);
            if (weekday < 0)
                return pattern;
            return (pattern.Substring(0, weekday) + pattern.Substring(weekday + 4).TrimStart(',', ' ', '.')).Trim();
        }

        string Time(string skeleton)
        {
            var pattern = skeleton.Contains("s") ? format.LongTimePattern : format.ShortTimePattern;
            if (skeleton.Contains("H"))
                return pattern.Replace('h', 'H').Replace("tt", "").Replace("t", "").Trim();
            pattern = pattern.Replace('H', 'h').Replace("hh", "h");
            return pattern.Contains("t") ? pattern : pattern + " tt";
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        /// <summary>The user's 12/24-hour setting (ANDROID_TIME_12_24 = 12 or 24); null follows the locale.</summary>
        public static bool? TimeFormat24Hour { get; set; } =
            Environment.GetEnvironmentVariable("ANDROID_TIME_12_24") == "24" ? true
            : Environment.GetEnvironmentVariable("ANDROID_TIME_12_24") == "12" ? (bool?)false : null;

        /// <summary>
        /// The context argument is ignored: the answer comes from TimeFormat24Hour, else the
        /// current culture's short time pattern, while Android reads the user's 12/24-hour system
        /// setting.
        /// </summary>
        public static bool Is24HourFormat(Context context)
        {
            return TimeFormat24Hour ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
        }

        public static string GetBestDateTimePattern(Locale locale, string skeleton)
        {
            return Android.Icu.Text.DateTimePatternGenerator.GetInstance(locale).GetBestPattern(skeleton);
        }

        /// <summary>Formats the calendar's time with a Java pattern (letters y M d E H h m s a, quoted text).</summary>
        public static string Format(string inFormat, Calendar inDate)
        {
            var pattern = new StringBuilder();
            for (var i = 0; i < inFormat.Length; i++)
            {
                var c = inFormat[i];
                if (c == '\'')
                {
                    var end = inFormat.IndexOf('\'', i + 1);
                    if (end < 0)
                        end = inFormat.Length;
                    pattern.Append('\'').Append(inFormat, i + 1, end - i - 1).Append('\'');
                    i = end;
                }
                else if (c == 'a')
                    pattern.Append("tt");
                else if (c == 'E')
                {
                    var run = 1;
                    while (i + 1 < inFormat.Length && inFormat[i + 1] == 'E') { run++; i++; }
                    pattern.Append(run > 3 ? "dddd" : "ddd");
                }
                else if (char.IsLetter(c))
                    pattern.Append(c);
                else
                    pattern.Append('\\').Append(c);
            }
            var text = pattern.Length == 1 ? "%" + pattern : pattern.ToString();
            return inDate.Time.ToString(text, CultureInfo.CurrentCulture);
        }
    }
}
