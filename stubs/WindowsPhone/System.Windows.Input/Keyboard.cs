// Stand-in of Silverlight for Windows Phone: key presses and the loss of mouse capture as element events.
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key
    {
        None,
        Enter
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }

        public bool Handled { get; set; }
    }
}

namespace System.Windows
{
    using System.Windows.Input;

    public partial class UIElement
    {
        public event KeyEventHandler KeyDown;

        public event MouseEventHandler LostMouseCapture;
    }
}
