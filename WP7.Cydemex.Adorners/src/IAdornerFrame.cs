namespace WP7.Cydemex.Adorners
{
    /// <summary>
    /// What an Adorner shows inside itself; the adorner tells it when it is attached or detached,
    /// when the zoom changes and when the adorner is resized.
    /// </summary>
    public interface IAdornerFrame
    {
        void Attached();

        void Detached();

        void SetZoom(double newZoomLevel);

        void SizeChanged(double newWidth, double newHeight);
    }
}
