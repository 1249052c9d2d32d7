/*
 * Converts a bound 16-bit colour value into a SolidColorBrush for a title. A null, empty or "0"
 * value gives a white brush, and converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Recommend.Core;

namespace Recommend.Converter
{
    /// <summary>
    /// 将16位色值转换为标题画刷
    /// </summary>
    public class TitleColorConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value.ToString() != "" && value.ToString() != "0")
            {
                // ushort.Parse throws on text that is not a whole number from 0 to 65535, such as
                // "-1" or "70000".
                ushort color = ushort.Parse(value.ToString());
                return new SolidColorBrush(ColorHelper.Color16To32(color));
            }
            else
            {
                return new SolidColorBrush(Colors.White);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
