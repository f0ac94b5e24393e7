/*
 * Wraps a phone ToggleSwitch and a hint TextBlock behind three dependency properties: Header, Hint
 * and IsChecked. Property-changed callbacks push each new value down into the inner controls. The
 * SwitchControl_Checked and SwitchControl_Unchecked handlers copy the switch's state back into
 * IsChecked and then raise this control's own Checked or Unchecked event. The callbacks
 * dereference the inner controls, so those must be loaded before any property changes.
 */
namespace WP7.Cydemex.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ToggleSwitchWithHint : UserControl
    {
        public ToggleSwitchWithHint()
        {
            // Loads the XAML and fills SwitchControl and HintText, which every static callback
            // below dereferences, so it must run before any property is set.
            this.InitializeComponent();
        }

        #region Properties

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(string), typeof(ToggleSwitchWithHint), new PropertyMetadata(null, OnHeaderPropertyChanged));

        public string Header
        {
            get { return (string)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HintProperty = DependencyProperty.Register(
            "Hint", typeof(string), typeof(ToggleSwitchWithHint), new PropertyMetadata(null, OnHintPropertyChanged));

        public string Hint
        {
            get { return (string)this.GetValue(HintProperty); }
            set { this.SetValue(HintProperty, value); }
        }

        /// <summary>
        /// The default is false, and the callback fires only on a change, so the inner switch
        /// receives nothing until IsChecked first differs from false.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(ToggleSwitchWithHint), new PropertyMetadata(false, OnIsCheckedPropertyChanged));

        public bool IsChecked
        {
            get { return (bool)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }
        #endregion

        #region Events

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        #endregion

        #region Methods

        private void OnChecked()
        {
            // Raised with this control as sender rather than the inner switch; nothing happens
            // when there are no subscribers.
            if (this.Checked == null) return;

            this.Checked(this, new RoutedEventArgs());
        }

        private void OnUnchecked()
        {
            if (this.Unchecked == null) return;

            this.Unchecked(this, new RoutedEventArgs());
        }
        #endregion

        #region Event Handlers

        private void SwitchControl_Checked(object sender, RoutedEventArgs e)
        {
            // A null switch state counts as false. Setting IsChecked runs
            // OnIsCheckedPropertyChanged, which writes back to the switch the value it already
            // holds.
            this.IsChecked = this.SwitchControl.IsChecked.HasValue && this.SwitchControl.IsChecked.Value;
            this.OnChecked();
        }

        private void SwitchControl_Unchecked(object sender, RoutedEventArgs e)
        {
            this.IsChecked = this.SwitchControl.IsChecked.HasValue && this.SwitchControl.IsChecked.Value;
            this.OnUnchecked();
        }

        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as ToggleSwitchWithHint;

            if (target == null) return;

            // Header flows only one way, from this control into the switch.
            target.SwitchControl.Header = target.Header;
        }

        private static void OnHintPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as ToggleSwitchWithHint;

            if (target == null) return;
            
            // A null or empty hint collapses the TextBlock so it takes no layout space; any other
            // text makes it visible.
            target.HintText.Visibility = string.IsNullOrEmpty(target.Hint) ? Visibility.Collapsed : Visibility.Visible;
            target.HintText.Text = target.Hint;
        }

        private static void OnIsCheckedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as ToggleSwitchWithHint;

            if (target == null) return;

            target.SwitchControl.IsChecked = target.IsChecked;
        }
        #endregion
    }
}
