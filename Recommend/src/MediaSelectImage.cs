using System;
using Microsoft.Phone.Tasks;

namespace Recommend
{
    /// <summary>
    /// 从媒体库选择图片
    /// </summary>
    public class MediaSelectImage : ISelectImage
    {
        /// <summary>
        /// Opens the photo chooser; ImageSelected is raised only when a photo was chosen.
        /// </summary>
        public void GetImage()
        {
            PhotoChooserTask task = new PhotoChooserTask();
            task.Completed += (s, e) =>
            {
                if (e.TaskResult == TaskResult.OK && ImageSelected != null)
                {
                    ImageSelected(this, new ImageSelectEventArgs() { Stream = e.ChosenPhoto });
                }
            };
            task.Show();
        }

        public event EventHandler<ImageSelectEventArgs> ImageSelected;
    }
}
