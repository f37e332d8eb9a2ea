/*
 * Whether a bound collection has items: EnumerableIsEmptyConverter is true for a null or empty
 * collection ("nothing to show" text), EnumerableIsNotEmptyConverter for one with items (the list).
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Elnorex.Mobile.Converters
{
    public class EnumerableIsEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => IsEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        internal static bool IsEmpty(object value)
        {
            if (!(value is IEnumerable enumerable))
                return true;

            var enumerator = enumerable.GetEnumerator();
            return !enumerator.MoveNext();
        }
    }

    public class EnumerableIsNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !EnumerableIsEmptyConverter.IsEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
