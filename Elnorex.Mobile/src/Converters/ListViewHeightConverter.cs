/*
 * The height a list needs to show all its rows without scrolling: the number of items of the bound
 * collection times the row height (Styles.ListViewRowHeight, or the number given as parameter).
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Elnorex.Mobile.Converters
{
    public class ListViewHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = value is ICollection collection
                ? collection.Count
                : (value as IEnumerable)?.Cast<object>().Count() ?? 0;

            var rowHeight = parameter != null
                            && double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var height)
                ? height
                : Styles.ListViewRowHeightDouble;

            return count * rowHeight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
