/*
 * Shows a praise count for binding, turning the value -1 into 0 and passing every other integer
 * through unchanged. The value must be a boxed int, or the cast throws. ConvertBack is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using Recommend.Data;
using System.Windows.Resources;
using System.Net.NetworkInformation;

namespace Recommend.Converter
{
    public class PraiseConverter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == -1)
            {
                return 0;
            }
            return value;

        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
