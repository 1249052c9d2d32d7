using System.Windows.Media;

namespace Recommend.Core
{
    public class ColorHelper
    {
        /// <summary>
        /// Bits 11-15 go to red, 5-10 to green and 0-4 to blue, each scaled to 0-255. For 0xF800
        /// this gives (255, 255, 0, 0).
        /// </summary>
        public static Color Color16To32(ushort color)
        {
            byte red = (byte)((color >> 11 & 31) * 255 / 31);
            byte green = (byte)((color >> 5 & 63) * 255 / 63);
            byte blue = (byte)((color & 31) * 255 / 31);
            return Color.FromArgb(255, red, green, blue);
        }

        public ColorHelper()
        {
        }
    }
}
