// Stand-in of Silverlight for Windows Phone: buttons, text boxes, check boxes and scroll viewers hold their values and raise their events.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public partial class Button : ButtonBase
    {
    }

    /// <summary>
    /// Clicking opens the link: the phone's browser is the host's part, so the stand-in prints it.
    /// </summary>
    public partial class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }

        public string TargetName { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            Console.WriteLine("HyperlinkButton: open {0}{1}", NavigateUri, string.IsNullOrEmpty(TargetName) ? string.Empty : " (" + TargetName + ")");
        }
    }

    public partial class CheckBox : ToggleButton
    {
    }

    /// <summary>
    /// Text set from code or by the user raises TextChanged when it differs from the old text.
    /// </summary>
    public partial class TextBox : Control
    {
        private string _text = string.Empty;

        public string Text
        {
            get { return _text; }
            set
            {
                string text = value ?? string.Empty;

                // This stub truncates text set from code to MaxLength. Silverlight applies
                // MaxLength only to what the user types, so text set from code stays whole there.
                if (MaxLength > 0 && text.Length > MaxLength)
                {
                    text = text.Substring(0, MaxLength);
                }

                if (text == _text)
                {
                    return;
                }

                _text = text;
                SelectionStart = Math.Min(SelectionStart, text.Length);
                SelectionLength = 0;

                if (TextChanged != null)
                {
                    TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
                }
            }
        }

        public int MaxLength { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool AcceptsReturn { get; set; }

        public bool IsReadOnly { get; set; }

        public int SelectionStart { get; set; }

        public int SelectionLength { get; set; }

        public event TextChangedEventHandler TextChanged;

        public void SelectAll()
        {
            SelectionStart = 0;
            SelectionLength = _text.Length;
        }
    }

    public partial class PasswordBox : Control
    {
        private string _password = string.Empty;

        public string Password
        {
            get { return _password; }
            set
            {
                string password = value ?? string.Empty;

                if (password == _password)
                {
                    return;
                }

                _password = password;

                if (PasswordChanged != null)
                {
                    PasswordChanged(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }

        public int MaxLength { get; set; }

        public event RoutedEventHandler PasswordChanged;
    }

    public partial class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }
}

namespace System.Windows.Controls.Primitives
{
    public partial class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// The host's tap on the button.
        /// </summary>
        public void PerformClick()
        {
            if (IsEnabled)
            {
                OnClick();
            }
        }

        protected virtual void OnClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    /// <summary>
    /// IsChecked true raises Checked, false Unchecked, null Indeterminate, each only on a change;
    /// a click moves unchecked to checked and back.
    /// </summary>
    public partial class ToggleButton : ButtonBase
    {
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                RoutedEventHandler handler = value == true ? Checked : value == false ? Unchecked : Indeterminate;

                if (handler != null)
                {
                    handler(this, new RoutedEventArgs { OriginalSource = this });
                }
            }
        }

        public bool IsThreeState { get; set; }

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public event RoutedEventHandler Indeterminate;

        protected override void OnClick()
        {
            IsChecked = _isChecked == true ? (IsThreeState ? (bool?)null : false) : _isChecked == null ? false : true;
            base.OnClick();
        }
    }
}

namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
