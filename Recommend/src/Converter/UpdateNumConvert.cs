/*
 * Turns a bound count string into a visibility: exactly "0" hides the element, and any other
 * string, including null, shows it. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Recommend.Converter
{
    public class UpdateNumConvert:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws InvalidCastException for a value that is not a string, such as an
            // int 0.
            if ((string)value == "0")
            {
                return Visibility.Collapsed;
            }
            else {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
