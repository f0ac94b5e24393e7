#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// WatermarkPreview
    /// </summary>
    public partial class WatermarkPreview : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Image Preview;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/WatermarkPreview.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.Preview = ((System.Windows.Controls.Image)(this.FindName("Preview")));
        }
    }
}

#pragma warning restore 1591
