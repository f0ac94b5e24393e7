/*
 * Implements an adorner frame as a Grid set up by InitializeComponent, whose IAdornerFrame
 * callbacks all have empty bodies, so attaching, detaching, resizing or zooming never changes it
 * from code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WP7.Cydemex.Adorners.Frames
{
    public partial class PointFrame : Grid, IAdornerFrame
    {
        public PointFrame()
        {
            InitializeComponent();
        }

        public void Attached()
        {
            
        }

        public void Detached()
        {
           
        }

        public void SetZoom(double newZoomLevel)
        {
           
        }

        public void SizeChanged(double newWidth, double newHeight)
        {
           
        }
    }
}
