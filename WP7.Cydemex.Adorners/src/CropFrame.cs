/*
 * Draws the crop outline for an Adorner as one 2-pixel white Border. SizeChanged is the only
 * interface call with an effect: it gives the border the adorner's width and height, while attach,
 * detach and zoom calls do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WP7.Cydemex.Adorners.Frames
{
    /// <summary>
    /// The crop area's outline: a white border filling the adorner.
    /// </summary>
    public partial class CropFrame : Grid, IAdornerFrame
    {
        private readonly Border _outline;

        public CropFrame()
        {
            _outline = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.White),
                BorderThickness = new Thickness(2)
            };
            Children.Add(_outline);
        }

        public void Attached()
        {
        }

        public void Detached()
        {
        }

        /// <summary>
        /// Zoom is ignored, so the stroke stays 2 pixels wide at any zoom.
        /// </summary>
        public void SetZoom(double newZoomLevel)
        {
        }

        public void SizeChanged(double newWidth, double newHeight)
        {
            _outline.Width = newWidth;
            _outline.Height = newHeight;
        }
    }
}
