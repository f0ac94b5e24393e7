#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// ShareOnFlickr
    /// </summary>
    public partial class ShareOnFlickr : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.TextBox TitleText;
        
        internal System.Windows.Controls.TextBox DescriptionText;
        
        internal System.Windows.Controls.TextBox TagsText;
        
        internal System.Windows.Controls.CheckBox CheckIsPublic;
        
        internal System.Windows.Controls.CheckBox CheckIsFamily;
        
        internal System.Windows.Controls.CheckBox CheckIsFriend;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/ShareOnFlickr.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.TitleText = ((System.Windows.Controls.TextBox)(this.FindName("TitleText")));
            this.DescriptionText = ((System.Windows.Controls.TextBox)(this.FindName("DescriptionText")));
            this.TagsText = ((System.Windows.Controls.TextBox)(this.FindName("TagsText")));
            this.CheckIsPublic = ((System.Windows.Controls.CheckBox)(this.FindName("CheckIsPublic")));
            this.CheckIsFamily = ((System.Windows.Controls.CheckBox)(this.FindName("CheckIsFamily")));
            this.CheckIsFriend = ((System.Windows.Controls.CheckBox)(this.FindName("CheckIsFriend")));
            this.ProgressBar = ((Microsoft.Phone.Controls.PerformanceProgressBar)(this.FindName("ProgressBar")));
            this.UploadButton = ((System.Windows.Controls.Button)(this.FindName("UploadButton")));
        }
    }
}

#pragma warning restore 1591
