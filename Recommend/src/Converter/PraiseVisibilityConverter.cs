/*
 * Hides the target when the integer value is -1 and shows it for any other value. Converting back
 * is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Globalization;

namespace Recommend.Converter {
   public class PraiseVisibilityConverter:IValueConverter {
       public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
           // Unboxing needs a boxed int, so a long or string value throws InvalidCastException.
           if ((int)value == -1) {
               return Visibility.Collapsed;
           }
           return Visibility.Visible;
       }

       public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
           throw new NotImplementedException();
       }
   }
}
