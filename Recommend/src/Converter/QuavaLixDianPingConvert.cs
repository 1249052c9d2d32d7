/*
 * Binding converter that collapses an element when the bound string is null or empty and shows it
 * otherwise; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Recommend.Converter
{
    public class QuavaLixDianPingConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a string or null; any other type makes the cast throw.
            if ((string)value == "" || (string)value == null)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public QuavaLixDianPingConvert()
        {
        }
    }
}
