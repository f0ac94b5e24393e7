#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// PhotoInformation
    /// </summary>
    public partial class PhotoInformation : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock ApplicationTitle;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.Grid ContentRoot;
        
        internal System.Windows.Controls.TextBlock FileNameText;
        
        internal System.Windows.Controls.TextBlock ArtistText;
        
        internal System.Windows.Controls.TextBlock SoftwareText;
        
        internal System.Windows.Controls.TextBlock SizeText;
        
        internal System.Windows.Controls.Image HistogramImage;
        
        internal System.Windows.Controls.TextBlock ContrastText;
        
        internal System.Windows.Controls.TextBlock BrightnessText;
        
        internal System.Windows.Controls.TextBlock BalanceText;
        
        internal System.Windows.Controls.Button AutoCorrectButton;
        
        internal System.Windows.Controls.Button MapsButton;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/PhotoInformation.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.ApplicationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("ApplicationTitle")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentRoot = ((System.Windows.Controls.Grid)(this.FindName("ContentRoot")));
            this.FileNameText = ((System.Windows.Controls.TextBlock)(this.FindName("FileNameText")));
            this.ArtistText = ((System.Windows.Controls.TextBlock)(this.FindName("ArtistText")));
            this.SoftwareText = ((System.Windows.Controls.TextBlock)(this.FindName("SoftwareText")));
            this.SizeText = ((System.Windows.Controls.TextBlock)(this.FindName("SizeText")));
            this.HistogramImage = ((System.Windows.Controls.Image)(this.FindName("HistogramImage")));
            this.ContrastText = ((System.Windows.Controls.TextBlock)(this.FindName("ContrastText")));
            this.BrightnessText = ((System.Windows.Controls.TextBlock)(this.FindName("BrightnessText")));
            this.BalanceText = ((System.Windows.Controls.TextBlock)(this.FindName("BalanceText")));
            this.AutoCorrectButton = ((System.Windows.Controls.Button)(this.FindName("AutoCorrectButton")));
            this.MapsButton = ((System.Windows.Controls.Button)(this.FindName("MapsButton")));
        }
    }
}

#pragma warning restore 1591
