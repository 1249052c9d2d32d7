/*
 * Tilts its content in 3D toward the point being pressed. The constructor installs a
 * PlaneProjection that pivots on the middle of the control; a press captures the mouse and sets
 * _isDown, moves while down recompute the tilt through SetPlane, and release or leaving the
 * control clears _isDown and lays the content flat again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Recommend.Controls
{
    public class FlowControl : ContentControl
    {
        private PlaneProjection _3D;
        private bool _isDown;

        private Point Center
        {
            get
            {
                return new Point(ActualWidth / 2, ActualHeight / 2);
            }
        }

        /// <summary>
        /// Largest tilt in degrees, reached when the touch is at or past an edge; both default to
        /// 15.
        /// </summary>
        public double MaxRotationX { get; set; }
        public double MaxRotationY { get; set; }

        public FlowControl()
        {
            DefaultStyleKey = typeof(FlowControl);
            _3D = new PlaneProjection();
            Projection = _3D;
            _3D.CenterOfRotationX = 0.5;
            _3D.CenterOfRotationY = 0.5;
            MaxRotationX = 15;
            MaxRotationY = 15;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _isDown = true;
            // Capture keeps move events coming to this control while the finger stays down.
            CaptureMouse();
            SetPlane(e.GetPosition(this));
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isDown)
            {
                SetPlane(e.GetPosition(this));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            _isDown = false;
            _3D.RotationX = 0;
            _3D.RotationY = 0;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ReleaseMouseCapture();
            _isDown = false;
            _3D.RotationX = 0;
            _3D.RotationY = 0;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Offset from the center is clamped to half the size and scaled to the maximum tilt; the
        /// horizontal offset drives RotationX and the vertical one RotationY. Example, 200 x 100
        /// control: a touch at (150, 100) gives offset (50, 50), so RotationX 7.5 and RotationY 15;
        /// a touch at (300, 0) clamps X to 100, giving 15 and -15.
        /// </summary>
        private void SetPlane(Point p)
        {
            // Before layout ActualWidth or ActualHeight is 0, and the divisions below would divide
            // by zero.
            if (Center.X != 0 && Center.Y != 0)
            {
                Point offset = new Point(p.X - Center.X, p.Y - Center.Y);
                if (Math.Abs(offset.X) > Center.X)
                {
                    offset.X = offset.X > 0 ? Center.X : -Center.X;
                }
                if (Math.Abs(offset.Y) > Center.Y)
                {
                    offset.Y = offset.Y > 0 ? Center.Y : -Center.Y;
                }
                _3D.RotationX = MaxRotationX * offset.X / Center.X;
                _3D.RotationY = MaxRotationY * offset.Y / Center.Y;
            }
        }
    }
}
