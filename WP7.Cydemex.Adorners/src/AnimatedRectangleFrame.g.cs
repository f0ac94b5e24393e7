#pragma warning disable 1591

namespace WP7.Cydemex.Adorners.Frames {
    
    
    /// <summary>
    /// AnimatedRectangleFrame
    /// </summary>
    public partial class AnimatedRectangleFrame : System.Windows.Controls.Grid {
        
        internal System.Windows.Media.Animation.Storyboard AnimDashes;
        
        internal System.Windows.Shapes.Rectangle RectAdornerFrame;
        
        internal System.Windows.Shapes.Rectangle RectAdornerFrame1;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/WP7.Cydemex.Adorners;component/AnimatedRectangleFrame.xaml", System.UriKind.Relative));
            this.AnimDashes = ((System.Windows.Media.Animation.Storyboard)(this.FindName("AnimDashes")));
            this.RectAdornerFrame = ((System.Windows.Shapes.Rectangle)(this.FindName("RectAdornerFrame")));
            this.RectAdornerFrame1 = ((System.Windows.Shapes.Rectangle)(this.FindName("RectAdornerFrame1")));
        }
    }
}

#pragma warning restore 1591
