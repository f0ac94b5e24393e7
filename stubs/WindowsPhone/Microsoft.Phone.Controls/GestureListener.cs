// Stand-in of the toolkit's gesture listener: one listener per element, whose gestures the host raises.
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class GestureEventArgs : EventArgs
    {
        private readonly Point _position;

        /// <summary>
        /// The position is given in the coordinates of the element the listener belongs to.
        /// </summary>
        public GestureEventArgs(Point position, object originalSource)
        {
            _position = position;
            OriginalSource = originalSource;
        }

        public object OriginalSource { get; private set; }

        public bool Handled { get; set; }

        /// <summary>
        /// relativeTo is ignored, and the stored position comes back for any element, whereas the
        /// toolkit converts the touch point into the coordinates of the element passed in.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return _position;
        }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs
    {
        public DragStartedGestureEventArgs(Point position, object originalSource, Orientation direction)
            : base(position, originalSource)
        {
            Direction = direction;
        }

        public Orientation Direction { get; private set; }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public DragDeltaGestureEventArgs(Point position, object originalSource, double horizontalChange, double verticalChange)
            : base(position, originalSource)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Direction = Math.Abs(horizontalChange) >= Math.Abs(verticalChange) ? Orientation.Horizontal : Orientation.Vertical;
        }

        public double HorizontalChange { get; private set; }

        public double VerticalChange { get; private set; }

        public Orientation Direction { get; private set; }
    }

    public class DragCompletedGestureEventArgs : DragDeltaGestureEventArgs
    {
        public DragCompletedGestureEventArgs(Point position, object originalSource, double horizontalChange, double verticalChange)
            : base(position, originalSource, horizontalChange, verticalChange)
        {
        }
    }

    public class FlickGestureEventArgs : GestureEventArgs
    {
        public FlickGestureEventArgs(Point position, object originalSource, double horizontalVelocity, double verticalVelocity)
            : base(position, originalSource)
        {
            HorizontalVelocity = horizontalVelocity;
            VerticalVelocity = verticalVelocity;
        }

        public double HorizontalVelocity { get; private set; }

        public double VerticalVelocity { get; private set; }
    }

    /// <summary>
    /// A two-finger gesture: the positions of both fingers in the listener's element.
    /// </summary>
    public class MultiTouchGestureEventArgs : GestureEventArgs
    {
        private readonly Point _second;

        public MultiTouchGestureEventArgs(Point first, Point second, object originalSource)
            : base(first, originalSource)
        {
            _second = second;
        }

        /// <summary>
        /// The second finger's position likewise ignores relativeTo, and any index other than 0
        /// returns it, whereas the toolkit transforms each point to the given element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, int index)
        {
            return index == 0 ? GetPosition(relativeTo) : _second;
        }

        protected static double Distance(Point a, Point b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        protected static double Angle(Point a, Point b)
        {
            return Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI;
        }
    }

    public class PinchStartedGestureEventArgs : MultiTouchGestureEventArgs
    {
        public PinchStartedGestureEventArgs(Point first, Point second, object originalSource)
            : base(first, second, originalSource)
        {
            Distance = Distance(first, second);
            Angle = Angle(first, second);
        }

        public double Distance { get; private set; }

        public double Angle { get; private set; }
    }

    public class PinchGestureEventArgs : MultiTouchGestureEventArgs
    {
        /// <summary>
        /// The fingers' positions now against those when the pinch started.
        /// </summary>
        public PinchGestureEventArgs(Point startFirst, Point startSecond, Point first, Point second, object originalSource)
            : base(first, second, originalSource)
        {
            DistanceRatio = Distance(first, second) / Distance(startFirst, startSecond);
            TotalAngleDelta = Angle(first, second) - Angle(startFirst, startSecond);
        }

        public double DistanceRatio { get; private set; }

        public double TotalAngleDelta { get; private set; }
    }

    public partial class GestureListener
    {
        /// <summary>
        /// No touch input is read, so each event fires only when its Raise method below is called,
        /// unlike the toolkit listener, which raises them from the element's touches.
        /// </summary>
        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<GestureEventArgs> DoubleTap;

        public event EventHandler<GestureEventArgs> Hold;

        /// <summary>
        /// Nothing in this stub raises Flick, since no Raise method exists for it, whereas the
        /// toolkit raises it when a drag ends fast.
        /// </summary>
        public event EventHandler<FlickGestureEventArgs> Flick;

        public event EventHandler<DragStartedGestureEventArgs> DragStarted;

        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;

        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;

        public event EventHandler<PinchGestureEventArgs> PinchDelta;

        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        /// <summary>
        /// The host's touches: raise the listener's gestures.
        /// </summary>
        public void RaiseTap(GestureEventArgs e)
        {
            Raise(Tap, e);
        }

        public void RaiseDoubleTap(GestureEventArgs e)
        {
            Raise(DoubleTap, e);
        }

        public void RaiseHold(GestureEventArgs e)
        {
            Raise(Hold, e);
        }

        public void RaiseDragStarted(DragStartedGestureEventArgs e)
        {
            Raise(DragStarted, e);
        }

        public void RaiseDragDelta(DragDeltaGestureEventArgs e)
        {
            Raise(DragDelta, e);
        }

        public void RaiseDragCompleted(DragCompletedGestureEventArgs e)
        {
            Raise(DragCompleted, e);
        }

        public void RaisePinchStarted(PinchStartedGestureEventArgs e)
        {
            Raise(PinchStarted, e);
        }

        public void RaisePinchDelta(PinchGestureEventArgs e)
        {
            Raise(PinchDelta, e);
        }

        public void RaisePinchCompleted(PinchGestureEventArgs e)
        {
            Raise(PinchCompleted, e);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public static class GestureService
    {
        private static readonly ConditionalWeakTable<DependencyObject, GestureListener> Listeners =
            new ConditionalWeakTable<DependencyObject, GestureListener>();

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            return Listeners.GetValue(obj, o => new GestureListener());
        }
    }
}
