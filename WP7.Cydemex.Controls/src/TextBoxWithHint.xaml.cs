/*
 * Wraps a header text block, a hint text block and an inner text box (HeaderControl, HintControl
 * and TextControl, from the markup) in one control and exposes their settings as dependency
 * properties. Each property is registered with a change callback that copies the stored value onto
 * the matching inner element, so setting, binding or styling a property here is how the inner
 * elements get updated. Text also flows the other way: Text_TextChanged copies the box's text into
 * Text and then raises this control's own TextChanged. Callbacks run only when a value actually
 * changes, so defaults that are never set are not pushed down, and the inner elements keep the
 * values the markup gives them until then.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;


namespace WP7.Cydemex.Controls
{
    public partial class TextBoxWithHint : UserControl
    {
        /// <summary>
        /// Default null; the callback copies the value into the header text block.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(TextBoxWithHint),
                                                                    new PropertyMetadata(null, OnHeaderPropertyChanged));
        public static readonly DependencyProperty HintProperty = DependencyProperty.Register("Hint", typeof(string), typeof(TextBoxWithHint), 
                                                                    new PropertyMetadata(null, OnHintPropertyChanged));
        /// <summary>
        /// Default 0 is never applied to the box, because no change occurs. Setting 40 and then 0
        /// does fire the callback and gives the box a height of 0.
        /// </summary>
        public static readonly DependencyProperty TextHeightProperty = DependencyProperty.Register("TextHeight", typeof(double), typeof(TextBoxWithHint),
                                                                    new PropertyMetadata(0d, OnTextHeightPropertyChanged));
        /// <summary>
        /// The default Wrap is not pushed to the box until another value is set. Until then the box
        /// keeps whatever wrapping its markup gives it.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBoxWithHint), 
                                                                    new PropertyMetadata(TextWrapping.Wrap, OnTextWrappingPropertyChanged));
        /// <summary>
        /// The default 0 is passed to TextBox.MaxLength only after a change. There, 0 means no
        /// length limit.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBoxWithHint),
                                                                    new PropertyMetadata(0, OnMaxLengthPropertyChanged));
        /// <summary>
        /// Text is the only property that is also written from inside the control, by
        /// Text_TextChanged. That keeps a bound value and the box in step in both directions.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBoxWithHint), new PropertyMetadata(null,OnTextPropertyChanged));

        public TextBoxWithHint()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handlers receive this control as sender; see OnTextChanged.
        /// </summary>
        public event TextChangedEventHandler TextChanged;
        #region Properties
        
        #region Dependency Property Callbacks
        
        /// <summary>
        /// Each callback ignores objects of other types instead of throwing.
        /// </summary>
        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;
            if (control != null)
            {
                // Reads the property rather than e.NewValue. Both hold the same value, because the
                // callback runs after the new value is stored.
                control.HeaderControl.Text = control.Header;
            }
        }
        private static void OnHintPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;
            if (control != null)
            {
                // The hint collapses for both null and empty strings. Because the markup starts it
                // collapsed, it stays hidden until a non-empty hint is set.
                control.HintControl.Visibility = string.IsNullOrEmpty(control.Hint) ? Visibility.Collapsed : Visibility.Visible;
                control.HintControl.Text = control.Hint;
            }
        }
        private static void OnTextHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;
            if (control != null)
            {
                // A value of double.NaN lets the box size itself to its content, since NaN means
                // automatic height for a framework element.
                control.TextControl.Height = control.TextHeight;
            }
        }
        private static void OnTextWrappingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;

            if (control != null)
            {
                control.TextControl.TextWrapping = control.TextWrapping;
            }
        }
        private static void OnMaxLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;
            if (control != null)
            {
                // Copied unchecked, so any range rules are those of the inner TextBox.
                control.TextControl.MaxLength = control.MaxLength;
            }
        }
        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as TextBoxWithHint;
            if (control != null)
            {
                // Setting the box's text here can make it report a text change, which is how a
                // Text set from code can reach the Text_TextChanged path.
                control.TextControl.Text = control.Text;
            }
        }
        #endregion
        /// <summary>
        /// Хедер.
        /// </summary>
        public string Header
        {
            // Getters read only the stored property value, never the inner elements. Text is the
            // only value that is copied back from its element.
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Подсказка.
        /// </summary>
        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set
            {
                SetValue(HintProperty, value);
            }
        }

        /// <summary>
        /// Текст.
        /// </summary>
        public string Text
        {
            get
            {
                // Returns the default null until Text is set or Text_TextChanged has run, even if
                // the box already shows text from the markup.
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Высота текста
        /// </summary>
        public double TextHeight
        {
            // Unboxed as double. A value set through SetValue of another type would fail this
            // cast.
            get { return (double)GetValue(TextHeightProperty); }
            set
            {
                SetValue(TextHeightProperty, value);
            }
        }
        
        /// <summary>
        /// Перенос слов
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }
        /// <summary>
        /// Максимальная длинна
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        #endregion
        #region Event Handlers
        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Copying the box's text into Text keeps a binding on Text in step with typing. The
            // property callback then writes the same string back into the box.
            this.Text = this.TextControl.Text;
            // Text is updated before the event is raised, so handlers that read Text see the new
            // value.
            OnTextChanged(e);
        }
        #endregion
        #region Private Methods
        private void OnTextChanged(TextChangedEventArgs args)
        {
            // The null check covers the case where nobody has subscribed to the event.
            if (this.TextChanged != null)
            {
                // The sender is this control, not the inner TextBox, but the arguments are passed
                // on unchanged from the inner box.
                this.TextChanged(this, args);
            }
        }
        #endregion

    }
}
