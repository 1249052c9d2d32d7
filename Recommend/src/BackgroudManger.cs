/*
 * Sets and persists the background brush of a Frame. InitBackgroud loads a saved JPEG from
 * isolated storage, or a bundled resource image when none is saved yet, and applies it half
 * transparent and scaled to fill. SaveImage re-encodes a picture as a full-quality JPEG into that
 * same file, so the next InitBackgroud picks it up. GetImage builds the image source registered
 * under Mode and re-raises its ImageSelected as this class's own event, marked for saving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace Recommend
{
    public class ImageSelectEventArgs : EventArgs
    {
        public Stream Stream { get; set; }
        /// <summary>
        /// 是否保存图片
        /// </summary>
        public bool IsSave { get; set; }
    }

    /// <summary>
    /// 背景图片管理器
    /// </summary>
    public class BackgroudManger : ISelectImage
    {
        /// <summary>
        /// One file name shared by InitBackgroud and both SaveImage overloads; changing it orphans
        /// images already saved under the old name.
        /// </summary>
        const string InitBackgroudPath = "beijing.jpg";
        Frame _frame;
        public string Mode { get; set; }

        /// <summary>
        /// Maps each display key to an ISelectImage type. GetImage instantiates the type for Mode,
        /// and ModeList exposes the keys.
        /// </summary>
        Dictionary<string, Type> _list;
        public IEnumerable<string> ModeList
        {
            get
            {
                return _list.Keys;
            }
        }

        public BackgroudManger(Frame frame)
        {
            _frame = frame;
            _list = new Dictionary<string, Type>();
            // Registers MediaSelectImage by default, so ModeList holds at least this key after
            // construction.
            AddSelectImage<MediaSelectImage>("媒体库");
        }

        /// <summary>
        /// 添加选择图片方法
        /// </summary>
        /// <typeparam name="T">实现ISelectImage接口的类型</typeparam>
        /// <param name="key">显示的图片选项名称</param>
        public void AddSelectImage<T>(string key) where T : ISelectImage
        {
            // Dictionary.Add throws ArgumentException when the key is already registered,
            // including the key the constructor adds.
            _list.Add(key, typeof(T));
        }


        /// <summary>
        /// 初始化设置背景
        /// </summary>
        public void InitBackgroud()
        {
            BitmapImage bitmap;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                //如果图片文件在隔离存储中不存在，则从资源流中加载
                //如果是升级用户，则是没有这个文件的，当用户第一次设置图片时会自动创建

                if (store.FileExists(InitBackgroudPath))
                {
                    using (IsolatedStorageFileStream stream = store.OpenFile(InitBackgroudPath, FileMode.Open, FileAccess.Read))
                    {
                        bitmap = new BitmapImage();
                        // SetSource reads the stream inside the using block, before the stream is
                        // disposed.
                        bitmap.SetSource(stream);
                    }
                }
                else
                {
                    // Bundled fallback used until a first SaveImage creates the stored file.
                    bitmap = new BitmapImage(new Uri("Resources/Images/beijing.jpg", UriKind.RelativeOrAbsolute));
                }
            }
            ImageBrush imgBrush = new ImageBrush();
            // Opacity 0.5 and UniformToFill apply to both sources: the image covers the whole
            // frame and is cropped if its aspect ratio differs.
            imgBrush.Opacity = 0.5;
            imgBrush.Stretch = Stretch.UniformToFill;
            imgBrush.ImageSource = bitmap;
            SetBackgroud(imgBrush);
        }

        public void SetBackgroud(Brush brush)
        {
            _frame.Background = brush;
        }

        public Brush GetBackgroud()
        {
            return _frame.Background;
        }

        public void SaveImage(Stream stream)
        {
            BitmapImage bitmap = new BitmapImage();
            // The incoming stream is decoded here; the WriteableBitmap is built from the decoded
            // image so SaveJpeg can re-encode it.
            bitmap.SetSource(stream);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                Debug.WriteLine(store.FileExists(InitBackgroudPath));
                // The file is created on the first save, then opened for writing below in either
                // case, emptied first so no bytes of a larger earlier image remain.
                if (!store.FileExists(InitBackgroudPath))
                {
                    WriteableBitmap wb = new WriteableBitmap(bitmap);
                    using (IsolatedStorageFileStream imageStream = store.CreateFile(InitBackgroudPath))
                    {
                        wb.SaveJpeg(imageStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                    }
                }
                WriteableBitmap wb2 = new WriteableBitmap(bitmap);

                using (IsolatedStorageFileStream isolatedStream = store.OpenFile(InitBackgroudPath, FileMode.Create, FileAccess.Write))
                {
                    // SaveJpeg arguments: the source's own pixel width and height (no resizing),
                    // orientation 0 and quality 100.
                    wb2.SaveJpeg(isolatedStream, wb2.PixelWidth, wb2.PixelHeight, 0, 100);
                }
            }
        }

        /// <summary>
        /// Same storage steps as the Stream overload, for an image that is already decoded.
        /// </summary>
        public void SaveImage(BitmapImage bitmap)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                Debug.WriteLine(store.FileExists(InitBackgroudPath));
                if (!store.FileExists(InitBackgroudPath))
                {
                    WriteableBitmap wb = new WriteableBitmap(bitmap);
                    using (IsolatedStorageFileStream imageStream = store.CreateFile(InitBackgroudPath))
                    {
                        wb.SaveJpeg(imageStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                    }
                }
                WriteableBitmap wb2 = new WriteableBitmap(bitmap);

                using (IsolatedStorageFileStream isolatedStream = store.OpenFile(InitBackgroudPath, FileMode.Create, FileAccess.Write))
                {
                    wb2.SaveJpeg(isolatedStream, wb2.PixelWidth, wb2.PixelHeight, 0, 100);
                }
            }
        }



        public void GetImage()
        {
            // Mode must be non-null, since Dictionary.ContainsKey throws on a null key; a Mode
            // with no registered type does nothing.
            if (_list.ContainsKey(Mode))
            {
                // Reflection needs the registered type to have a public parameterless constructor.
                ISelectImage obj = _list[Mode].Assembly.CreateInstance(_list[Mode].FullName) as ISelectImage;
                obj.ImageSelected += (s, e) =>
                {
                    // Every image from the created source is forwarded with IsSave set to true.
                    if (ImageSelected != null)
                        ImageSelected(this, new ImageSelectEventArgs() { Stream = e.Stream, IsSave = true });
                };
                // The selected stream arrives through the handler above whenever the source raises
                // ImageSelected.
                obj.GetImage();
            }
        }


        public event EventHandler<ImageSelectEventArgs> ImageSelected;
    }
}
