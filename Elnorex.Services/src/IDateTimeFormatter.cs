/*
 * Turns dates and durations into display strings, with a separate long form for dates.
 */
using System;

namespace Elnorex.Services
{
    public interface IDateTimeFormatter
    {
        string Format(DateTime dateTime);
        string Format(TimeSpan timeSpan);
        string FormatLongDateTime(DateTime dateTime);
    }
}
