#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// FacebookLogin
    /// </summary>
    public partial class FacebookLogin : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal Microsoft.Phone.Controls.WebBrowser WebBrowser;
        
        internal Microsoft.Phone.Controls.PerformanceProgressBar ProgressBar;
        
        internal System.Windows.Controls.TextBlock ProgressText;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/FacebookLogin.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.WebBrowser = ((Microsoft.Phone.Controls.WebBrowser)(this.FindName("WebBrowser")));
            this.ProgressBar = ((Microsoft.Phone.Controls.PerformanceProgressBar)(this.FindName("ProgressBar")));
            this.ProgressText = ((System.Windows.Controls.TextBlock)(this.FindName("ProgressText")));
        }
    }
}

#pragma warning restore 1591
