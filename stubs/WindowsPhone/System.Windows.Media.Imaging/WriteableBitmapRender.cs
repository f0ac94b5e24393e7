// Stand-in of Silverlight for Windows Phone: drawing elements into a bitmap.
namespace System.Windows.Media.Imaging
{
    public partial class WriteableBitmap
    {
        public void Render(UIElement element, Transform transform)
        {
            throw new NotImplementedException();
        }
    }
}
