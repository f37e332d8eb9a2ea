// Stands in for Android: the Java.Lang, Java.Util and Java.Net bindings of Mono.Android, as 002 calls them.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Java.Lang
{
    /// <summary>Base of every Java peer: a .NET object here; disposing it lets go of the (absent) Java side.</summary>
    public class Object : global::Android.Runtime.IJavaObject, IDisposable
    {
        internal bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>java.lang.String: text whose bytes are UTF-8, Android's default charset.</summary>
    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public byte[] GetBytes()
        {
            return Encoding.UTF8.GetBytes(value);
        }

        public override string ToString()
        {
            return value;
        }
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale over the .NET culture of the same name.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        Locale(CultureInfo culture)
        {
            Culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        internal CultureInfo Culture { get; }
    }

    /// <summary>java.util.Calendar: a lenient Gregorian date and time (month 0-based; out-of-range fields roll over).</summary>
    public class Calendar : Java.Lang.Object
    {
        public static Calendar Instance => new Calendar { Time = DateTime.Now };

        internal DateTime Time { get; private set; }

        public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
        {
            Time = new DateTime(year, 1, 1).AddMonths(month).AddDays(date - 1)
                .AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second);
        }
    }

    /// <summary>java.util.BitSet: a growable set of bits.</summary>
    public class BitSet : Java.Lang.Object
    {
        readonly BitArray bits = new BitArray(64);

        public void Set(int bitIndex)
        {
            if (bitIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(bitIndex));
            if (bitIndex >= bits.Length)
                bits.Length = bitIndex + 1;
            bits[bitIndex] = true;
        }
    }
}
