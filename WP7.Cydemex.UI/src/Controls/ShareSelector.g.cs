#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// ShareSelector
    /// </summary>
    public partial class ShareSelector : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel NullPanel;
        
        internal System.Windows.Controls.StackPanel StackPanel;
        
        internal System.Windows.Controls.Button ShareOnFacebookButton;
        
        internal System.Windows.Controls.Button ShareOnFlickrButton;
        
        internal System.Windows.Controls.Button ShareOnTwitterButton;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/ShareSelector.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.NullPanel = ((System.Windows.Controls.StackPanel)(this.FindName("NullPanel")));
            this.StackPanel = ((System.Windows.Controls.StackPanel)(this.FindName("StackPanel")));
            this.ShareOnFacebookButton = ((System.Windows.Controls.Button)(this.FindName("ShareOnFacebookButton")));
            this.ShareOnFlickrButton = ((System.Windows.Controls.Button)(this.FindName("ShareOnFlickrButton")));
            this.ShareOnTwitterButton = ((System.Windows.Controls.Button)(this.FindName("ShareOnTwitterButton")));
        }
    }
}

#pragma warning restore 1591
