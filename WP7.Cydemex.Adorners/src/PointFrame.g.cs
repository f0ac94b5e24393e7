#pragma warning disable 1591

namespace WP7.Cydemex.Adorners.Frames {
    
    
    /// <summary>
    /// PointFrame
    /// </summary>
    public partial class PointFrame : System.Windows.Controls.Grid {
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.Adorners;component/PointFrame.xaml", System.UriKind.Relative));
        }
    }
}

#pragma warning restore 1591
