/*
 * True when the bound value is set (a view shown only once its image has arrived).
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elnorex.Mobile.Converters
{
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
