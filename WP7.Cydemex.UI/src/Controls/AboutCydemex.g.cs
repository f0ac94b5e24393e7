#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// AboutCydemex
    /// </summary>
    public partial class AboutCydemex : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Grid LogoGrid;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock MainText;
        
        internal System.Windows.Controls.Button BuyButton;
        
        internal System.Windows.Controls.Button ChangelogButton;
        
        internal System.Windows.Controls.Button FeedbackButton;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/AboutCydemex.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.LogoGrid = ((System.Windows.Controls.Grid)(this.FindName("LogoGrid")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.MainText = ((System.Windows.Controls.TextBlock)(this.FindName("MainText")));
            this.BuyButton = ((System.Windows.Controls.Button)(this.FindName("BuyButton")));
            this.ChangelogButton = ((System.Windows.Controls.Button)(this.FindName("ChangelogButton")));
            this.FeedbackButton = ((System.Windows.Controls.Button)(this.FindName("FeedbackButton")));
        }
    }
}

#pragma warning restore 1591
