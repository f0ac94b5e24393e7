using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WP7.Cydemex.Adorners
{
    public delegate void AdornerUpdatedEventHandler();

    /// <summary>
    /// A rectangle put on a Canvas that the user moves (touch inside it) and resizes (touch near a
    /// corner) within its bounds. X and Y are relative to the bounds' top-left corner; the frame set
    /// by SetAdornerFrame is shown inside it.
    /// </summary>
    public class Adorner : Canvas
    {
        /// <summary>
        /// How close to a corner (in screen pixels) a touch grabs it for resizing.
        /// </summary>
        private const double CornerSize = 40;

        private const double MinimumSize = 20;

        private Rect _bounds;
        private double _x;
        private double _y;
        private double _zoom = 1.0;
        private IAdornerFrame _frame;

        private bool _dragging;
        private Point _dragStart;
        private Rect _dragStartRect;
        private int _dragCornerX;
        private int _dragCornerY;

        public Adorner()
        {
            CanMove = true;
            CanResize = true;
            base.Width = 0;
            base.Height = 0;

            MouseLeftButtonDown += Adorner_MouseLeftButtonDown;
            MouseMove += Adorner_MouseMove;
            MouseLeftButtonUp += Adorner_MouseLeftButtonUp;
        }

        /// <summary>
        /// Raised when a touch has moved or resized the adorner.
        /// </summary>
        public event AdornerUpdatedEventHandler Updated;

        public bool CanMove { get; set; }

        public bool CanResize { get; set; }

        public bool CanRotate { get; set; }

        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;

                if (_frame != null)
                {
                    _frame.SetZoom(value);
                }
            }
        }

        public double X
        {
            get { return _x; }
            set
            {
                _x = Clamp(value, 0, _bounds.Width);
                SetLeft(this, _bounds.X + _x);
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                _y = Clamp(value, 0, _bounds.Height);
                SetTop(this, _bounds.Y + _y);
            }
        }

        public new double Width
        {
            get { return base.Width; }
            set
            {
                base.Width = Clamp(value, 0, _bounds.Width - _x);
                OnFrameSizeChanged();
            }
        }

        public new double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = Clamp(value, 0, _bounds.Height - _y);
                OnFrameSizeChanged();
            }
        }

        /// <summary>
        /// The area, in the canvas' coordinates, the adorner stays within.
        /// </summary>
        public void SetBounds(double x, double y, double width, double height)
        {
            _bounds = new Rect(x, y, width, height);
            X = _x;
            Y = _y;
            Width = Width;
            Height = Height;
        }

        public void SetAdornerFrame(IAdornerFrame frame)
        {
            if (_frame != null)
            {
                _frame.Detached();
                Children.Remove(_frame as UIElement);
            }

            _frame = frame;

            if (_frame != null)
            {
                Children.Add(_frame as UIElement);
                _frame.Attached();
                _frame.SetZoom(_zoom);
                _frame.SizeChanged(Width, Height);
            }
        }

        private void OnFrameSizeChanged()
        {
            if (_frame != null)
            {
                _frame.SizeChanged(Width, Height);
            }
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        /// <summary>
        /// A touch's position in the bounds' coordinates (the event gives it relative to the adorner).
        /// </summary>
        private Point BoundsPosition(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            return new Point(_x + p.X, _y + p.Y);
        }

        private void Adorner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            _dragCornerX = !CanResize ? 0 : p.X <= CornerSize ? -1 : p.X >= Width - CornerSize ? 1 : 0;
            _dragCornerY = !CanResize ? 0 : p.Y <= CornerSize ? -1 : p.Y >= Height - CornerSize ? 1 : 0;

            // A touch near an edge but not at a corner moves the whole frame.
            if (_dragCornerX == 0 || _dragCornerY == 0)
            {
                _dragCornerX = _dragCornerY = 0;

                if (!CanMove)
                {
                    return;
                }
            }

            _dragging = true;
            _dragStart = BoundsPosition(e);
            _dragStartRect = new Rect(_x, _y, Width, Height);
            CaptureMouse();
        }

        private void Adorner_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragging)
            {
                return;
            }

            Point p = BoundsPosition(e);
            double dx = p.X - _dragStart.X;
            double dy = p.Y - _dragStart.Y;
            Rect r = _dragStartRect;

            if (_dragCornerX == 0)
            {
                X = Clamp(r.X + dx, 0, _bounds.Width - r.Width);
                Y = Clamp(r.Y + dy, 0, _bounds.Height - r.Height);
            }
            else
            {
                // The corner opposite the one dragged stays where it was.
                double left = _dragCornerX < 0 ? Clamp(r.X + dx, 0, r.Right - MinimumSize) : r.X;
                double right = _dragCornerX > 0 ? Clamp(r.Right + dx, r.X + MinimumSize, _bounds.Width) : r.Right;
                double top = _dragCornerY < 0 ? Clamp(r.Y + dy, 0, r.Bottom - MinimumSize) : r.Y;
                double bottom = _dragCornerY > 0 ? Clamp(r.Bottom + dy, r.Y + MinimumSize, _bounds.Height) : r.Bottom;

                X = left;
                Y = top;
                Width = right - left;
                Height = bottom - top;
            }

            if (Updated != null)
            {
                Updated();
            }
        }

        private void Adorner_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                _dragging = false;
                ReleaseMouseCapture();
            }
        }
    }
}
