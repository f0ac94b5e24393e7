#pragma warning disable 1591

namespace WP7.Cydemex.Controls {
    
    
    /// <summary>
    /// FontChooser
    /// </summary>
    public partial class FontChooser : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal Microsoft.Phone.Controls.ListPicker FontList;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.Controls;component/FontChooser.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.FontList = ((Microsoft.Phone.Controls.ListPicker)(this.FindName("FontList")));
        }
    }
}

#pragma warning restore 1591
