// Plain stand-in for the phone's Silverlight runtime (brushes, colours, transforms, the visual tree helper),
// written for this project. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Media
{
    public enum Stretch { None = 0, Fill = 1, Uniform = 2, UniformToFill = 3 }

    public abstract class ImageSource : DependencyObject
    {
        protected ImageSource() { }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public override string ToString() => "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
    }

    public abstract class Brush : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Reg<Brush>("Opacity", typeof(double), 1.0);
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Reg<SolidColorBrush>("Color", typeof(Color));
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public override string ToString() => Color.ToString();
    }

    public abstract class TileBrush : Brush
    {
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Reg<TileBrush>("Stretch", typeof(Stretch), Stretch.Fill);
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
    }

    public sealed class ImageBrush : TileBrush
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Reg<ImageBrush>("ImageSource", typeof(ImageSource));
        public ImageSource ImageSource { get { return (ImageSource)GetValue(ImageSourceProperty); } set { SetValue(ImageSourceProperty, value); } }
    }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() => Source;
    }

    public abstract class Transform : DependencyObject { }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Reg<TranslateTransform>("X", typeof(double), 0.0);
        public static readonly DependencyProperty YProperty = DependencyProperty.Reg<TranslateTransform>("Y", typeof(double), 0.0);
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Reg<CompositeTransform>("ScaleX", typeof(double), 1.0);
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Reg<CompositeTransform>("ScaleY", typeof(double), 1.0);
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Reg<CompositeTransform>("TranslateX", typeof(double), 0.0);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Reg<CompositeTransform>("TranslateY", typeof(double), 0.0);
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Reg<CompositeTransform>("CenterX", typeof(double), 0.0);
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Reg<CompositeTransform>("CenterY", typeof(double), 0.0);
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
    }

    public abstract class Projection : DependencyObject { }

    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Reg<PlaneProjection>("RotationX", typeof(double), 0.0);
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Reg<PlaneProjection>("RotationY", typeof(double), 0.0);
        public static readonly DependencyProperty CenterOfRotationXProperty = DependencyProperty.Reg<PlaneProjection>("CenterOfRotationX", typeof(double), 0.5);
        public static readonly DependencyProperty CenterOfRotationYProperty = DependencyProperty.Reg<PlaneProjection>("CenterOfRotationY", typeof(double), 0.5);
        public double RotationX { get { return (double)GetValue(RotationXProperty); } set { SetValue(RotationXProperty, value); } }
        public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }
        public double CenterOfRotationX { get { return (double)GetValue(CenterOfRotationXProperty); } set { SetValue(CenterOfRotationXProperty, value); } }
        public double CenterOfRotationY { get { return (double)GetValue(CenterOfRotationYProperty); } set { SetValue(CenterOfRotationYProperty, value); } }
    }

    public static class VisualTreeHelper
    {
        static IList<UIElement> Children(DependencyObject reference) => (reference as UIElement)?.VisualChildren.ToList() ?? (IList<UIElement>)UIElement.None;

        public static int GetChildrenCount(DependencyObject reference) => Children(reference).Count;

        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => Children(reference)[childIndex];

        public static DependencyObject GetParent(DependencyObject reference) => (reference as UIElement)?._parent;

        /// <summary>The popups now open, oldest first.</summary>
        public static IEnumerable<Popup> GetOpenPopups() => Tree.OpenPopups.ToList();

        /// <summary>
        /// No hit testing: the element the host's last tap touched and its ancestors that lie inside subtree (the
        /// touched one first); empty when the tap was elsewhere.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var list = new List<UIElement>();
            for (var e = WindowsPhone.Input.Touched; e != null; e = e._parent)
            {
                list.Add(e);
                if (e == subtree) return list;
            }
            return new List<UIElement>();
        }
    }
}
