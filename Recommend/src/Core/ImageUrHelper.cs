/*
 * Builds catalog image URLs from an image id: 160-pixel squares for icons and 480-pixel resized
 * JPEGs for screenshots. The id is inserted unescaped.
 */
using System;

namespace Recommend.Core
{
    public static class ImageUrHelper
    {
        /// <summary>
        /// 获得微软的图片
        /// </summary>
        public static string GetImageUri(string id)
        {
            return String.Format("http://catalog.zune.net/v3.2/zh-HK/image/{0}?width=160&height=160", id);
        }

        public static string GetScreensImageUri(string id)
        {
            return String.Format("http://catalog.zune.net/v3.2/zh-HK/image/{0}?width=480&height=480&resize=true&contenttype=image/jpeg", id);
        }
    }
}
