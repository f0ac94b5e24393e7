#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// ShareOnTwitter
    /// </summary>
    public partial class ShareOnTwitter : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.TextBox UserText;
        
        internal System.Windows.Controls.PasswordBox PasswordText;
        
        internal System.Windows.Controls.CheckBox CheckRememberPassword;
        
        internal System.Windows.Controls.TextBox MessageText;
        
        internal Microsoft.Phone.Controls.PerformanceProgressBar ProgressBar;
        
        internal System.Windows.Controls.Button UploadButton;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/ShareOnTwitter.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.UserText = ((System.Windows.Controls.TextBox)(this.FindName("UserText")));
            this.PasswordText = ((System.Windows.Controls.PasswordBox)(this.FindName("PasswordText")));
            this.CheckRememberPassword = ((System.Windows.Controls.CheckBox)(this.FindName("CheckRememberPassword")));
            this.MessageText = ((System.Windows.Controls.TextBox)(this.FindName("MessageText")));
            this.ProgressBar = ((Microsoft.Phone.Controls.PerformanceProgressBar)(this.FindName("ProgressBar")));
            this.UploadButton = ((System.Windows.Controls.Button)(this.FindName("UploadButton")));
        }
    }
}

#pragma warning restore 1591
