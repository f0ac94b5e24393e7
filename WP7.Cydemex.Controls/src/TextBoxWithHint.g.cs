#pragma warning disable 1591

namespace WP7.Cydemex.Controls {
    
    
    /// <summary>
    /// TextBoxWithHint
    /// </summary>
    public partial class TextBoxWithHint : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock HeaderControl;
        
        internal System.Windows.Controls.TextBox TextControl;
        
        internal System.Windows.Controls.TextBlock HintControl;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.Controls;component/TextBoxWithHint.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.HeaderControl = ((System.Windows.Controls.TextBlock)(this.FindName("HeaderControl")));
            this.TextControl = ((System.Windows.Controls.TextBox)(this.FindName("TextControl")));
            this.HintControl = ((System.Windows.Controls.TextBlock)(this.FindName("HintControl")));
        }
    }
}

#pragma warning restore 1591
