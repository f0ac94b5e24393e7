// Stand-in of Silverlight for Windows Phone: touch arrives as mouse events that carry their position.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point _position;

        /// <summary>
        /// The position is given in the coordinates of the element the event is raised on.
        /// </summary>
        public MouseEventArgs(Point position)
        {
            _position = position;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return _position;
        }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(Point position) : base(position)
        {
        }

        public bool Handled { get; set; }
    }
}
