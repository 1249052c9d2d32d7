/*
 * Maps a negative double to Visible and zero or a positive value to Collapsed for bindings. Only
 * the one-way conversion is supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;

namespace Recommend.Converter {
   public class FreeVisibilityConverter:IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must be a boxed double or the cast throws. Top20InfoParser writes negated
            // old prices, such as -0.99, into Free.
            if ((double)value<0)
                return Visibility.Visible;
            else return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
