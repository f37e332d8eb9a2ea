/*
 * Binds to the opposite of a boolean, both ways (a view hidden while its view model is busy).
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elnorex.Mobile.Converters
{
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);
    }
}
