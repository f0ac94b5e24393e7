#pragma warning disable 1591

namespace WP7.Cydemex.UI.Controls {
    
    
    /// <summary>
    /// PhotoGpsMap
    /// </summary>
    public partial class PhotoGpsMap : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Media.Animation.Storyboard AnimFadeHelp;
        
        internal Microsoft.Phone.Controls.Maps.Map MapControl;
        
        internal System.Windows.Controls.Border SearchView;
        
        internal System.Windows.Controls.TextBox QueryText;
        
        internal System.Windows.Controls.Button GeocodeRequestButton;
        
        internal System.Windows.Controls.Button ButtonZoomIn;
        
        internal System.Windows.Controls.Button ButtonZoomOut;
        
        internal System.Windows.Controls.Border HelpBorder;
        
        internal System.Windows.Controls.TextBlock HelpText;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/Controls/PhotoGpsMap.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.AnimFadeHelp = ((System.Windows.Media.Animation.Storyboard)(this.FindName("AnimFadeHelp")));
            this.MapControl = ((Microsoft.Phone.Controls.Maps.Map)(this.FindName("MapControl")));
            this.SearchView = ((System.Windows.Controls.Border)(this.FindName("SearchView")));
            this.QueryText = ((System.Windows.Controls.TextBox)(this.FindName("QueryText")));
            this.GeocodeRequestButton = ((System.Windows.Controls.Button)(this.FindName("GeocodeRequestButton")));
            this.ButtonZoomIn = ((System.Windows.Controls.Button)(this.FindName("ButtonZoomIn")));
            this.ButtonZoomOut = ((System.Windows.Controls.Button)(this.FindName("ButtonZoomOut")));
            this.HelpBorder = ((System.Windows.Controls.Border)(this.FindName("HelpBorder")));
            this.HelpText = ((System.Windows.Controls.TextBlock)(this.FindName("HelpText")));
        }
    }
}

#pragma warning restore 1591
