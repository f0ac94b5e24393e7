/*
 * Implements an adorner frame as a Grid whose AnimDashes animation is started by Attached and
 * stopped by Detached, while size and zoom callbacks do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WP7.Cydemex.Adorners.Frames
{
    public partial class AnimatedRectangleFrame : Grid, IAdornerFrame
    {
        public AnimatedRectangleFrame()
        {
            InitializeComponent();
        }

        public void SizeChanged(double newWidth, double newHeight)
        {
        }

        public void Attached()
        {
            AnimDashes.Begin();
        }

        public void Detached()
        {
            // Stopping here pairs with Begin in Attached, so a detached frame leaves its animation
            // running no longer.
            AnimDashes.Stop();
        }

        public void SetZoom(double newZoomLevel)
        {
        }
    }
}
