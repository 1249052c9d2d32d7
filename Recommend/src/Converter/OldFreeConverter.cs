/*
 * Shows a stored price as a dollar string by negating it and formatting it to two decimals: -4.99
 * becomes "$4.99" and -0.5 becomes "$0.50". The value must be a boxed double. The conversion only
 * runs one way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using Recommend.Data;
using System.Windows.Resources;
namespace Recommend.Converter
{
    public class OldFreeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return String.Format("${0:#0.00}", -(double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
