// Plain stand-in for the phone's Silverlight runtime (value types, enums, event arguments), written for this project.
using System.Globalization;
using System.Linq;

namespace System.Windows
{
    public enum Visibility { Visible = 0, Collapsed = 1 }
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }
    public enum TextTrimming { None = 0, WordEllipsis = 1 }
    public enum TextAlignment { Center = 0, Left = 1, Right = 2, Justify = 3 }
    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
    }

    public struct Size
    {
        /// <summary>
        /// Negative width or height is accepted here, where Silverlight's Size rejects it with an
        /// ArgumentException.
        /// </summary>
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() => string.Join(",", new[] { Left, Top, Right, Bottom }.Select(v => v.ToString(CultureInfo.InvariantCulture)));
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft) { TopLeft = topLeft; TopRight = topRight; BottomRight = bottomRight; BottomLeft = bottomLeft; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public struct Duration
    {
        readonly int _kind; // 0 time span, 1 automatic, 2 forever
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; _kind = 0; }
        Duration(int kind) { TimeSpan = TimeSpan.Zero; _kind = kind; }
        /// <summary>
        /// For Automatic and Forever this gives TimeSpan.Zero, where Silverlight's
        /// Duration.TimeSpan throws an InvalidOperationException.
        /// </summary>
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan => _kind == 0;
        public static Duration Automatic => new Duration(1);
        public static Duration Forever => new Duration(2);
        public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; set; }
    }

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    /// <summary>
    /// A path like "Name", "Info.Title", "(Popup.VerticalOffset)" or "(UIElement.RenderTransform).(CompositeTransform.ScaleX)".
    /// </summary>
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path ?? ""; }
        public string Path { get; private set; }

        /// <summary>Each step as (owner type name or null, property name).</summary>
        internal (string Owner, string Name)[] Steps
        {
            get
            {
                string path = Path.Trim();
                if (path == "" || path == ".") return new (string, string)[0];
                var steps = new System.Collections.Generic.List<(string, string)>();
                int i = 0;
                while (i < path.Length)
                {
                    string part;
                    if (path[i] == '(')
                    {
                        int close = path.IndexOf(')', i);
                        part = path.Substring(i + 1, close - i - 1);
                        i = close + 1;
                    }
                    else
                    {
                        int dot = path.IndexOf('.', i);
                        if (dot < 0) dot = path.Length;
                        part = path.Substring(i, dot - i);
                        i = dot;
                    }
                    if (i < path.Length && path[i] == '.') i++;
                    int owner = part.LastIndexOf('.');
                    steps.Add(owner < 0 ? (null, part.Trim()) : (part.Substring(0, owner).Trim(), part.Substring(owner + 1).Trim()));
                }
                return steps.ToArray();
            }
        }
    }

    public sealed class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }
}
