/*
 * Maps a numeric binding value to a text brush, giving a green brush for zero or negative values
 * and a red one for positive values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace Recommend.Converter
{
    public class ForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to double, so a non-double value throws
            // InvalidCastException here. Zero counts as the green case.
            if ((double)value <= 0)
            {
                return new SolidColorBrush(Color.FromArgb(255, 9, 252, 55));

            }
            else
            {
                return new SolidColorBrush(Colors.Red);
                
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

}
