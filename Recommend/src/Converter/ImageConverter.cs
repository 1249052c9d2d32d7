/*
 * Shows images without blocking the binding. Convert returns an empty BitmapImage at once and
 * queues a load task that pairs it with an absolute URI built from the bound value's text. The
 * image is filled in later by that task, and ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Recommend.Core;
namespace Recommend.Converter
{
   public class ImageConverter:IValueConverter
    {
       #region IValueConverter 成员

       public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
       {
           BitmapImage image = new BitmapImage();
           // The value must be non-null and its text an absolute URI, or this line throws before
           // any task is queued.
           Uri uri = new Uri(value.ToString(), UriKind.Absolute);
           ImageLoadHelper.Add(new ImageLoadTask() { ImageSource = image, Uri = uri });
           return image;
       }

       public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
       {
           throw new NotSupportedException();
       }

       #endregion
   }
}
