#pragma warning disable 1591

namespace WP7.Cydemex.UI {
    
    
    /// <summary>
    /// MainPage
    /// </summary>
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Grid MainView;
        
        internal System.Windows.Controls.Image PhotoImage;
        
        internal Microsoft.Phone.Controls.Pivot TransformationsPivot;
        
        internal System.Windows.Controls.Grid TransformationView;
        
        internal System.Windows.Controls.Grid TransformationGridControl;
        
        internal System.Windows.Controls.TextBlock TransformationTitle;
        
        internal System.Windows.Controls.Image Preview;
        
        internal System.Windows.Controls.TextBlock HelpText;
        
        internal System.Windows.Controls.StackPanel SettingsPanel;
        
        internal System.Windows.Controls.ProgressBar Progress;
        
        internal System.Windows.Controls.Grid ScreenPanel;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.UI;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.MainView = ((System.Windows.Controls.Grid)(this.FindName("MainView")));
            this.PhotoImage = ((System.Windows.Controls.Image)(this.FindName("PhotoImage")));
            this.TransformationsPivot = ((Microsoft.Phone.Controls.Pivot)(this.FindName("TransformationsPivot")));
            this.TransformationView = ((System.Windows.Controls.Grid)(this.FindName("TransformationView")));
            this.TransformationGridControl = ((System.Windows.Controls.Grid)(this.FindName("TransformationGridControl")));
            this.TransformationTitle = ((System.Windows.Controls.TextBlock)(this.FindName("TransformationTitle")));
            this.Preview = ((System.Windows.Controls.Image)(this.FindName("Preview")));
            this.HelpText = ((System.Windows.Controls.TextBlock)(this.FindName("HelpText")));
            this.SettingsPanel = ((System.Windows.Controls.StackPanel)(this.FindName("SettingsPanel")));
            this.Progress = ((System.Windows.Controls.ProgressBar)(this.FindName("Progress")));
            this.ScreenPanel = ((System.Windows.Controls.Grid)(this.FindName("ScreenPanel")));
        }
    }
}
