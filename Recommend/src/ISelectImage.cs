/*
 * Declares a GetImage call and an ImageSelected event carrying ImageSelectEventArgs.
 */
using System;

namespace Recommend
{
    public interface ISelectImage
    {
        void GetImage();
        event EventHandler<ImageSelectEventArgs> ImageSelected;
    }
}
