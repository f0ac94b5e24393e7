using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging.Effects;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public partial class SlipsTests
    {
        [Fact]
        public void OilPaintWithABrushOfZeroKeepsEachPixel()
        {
            WriteableBitmap bitmap = ImagingTests.Indexed(4, 1);
            int[] before = (int[])bitmap.Pixels.Clone();

            // Brush 1 at a tenth of the size rounds to 0: each pixel is its own window.
            int[] pixels = new OilPaint(bitmap) { BrushSize = 1, PreviewScale = 0.1 }.Apply().Pixels;

            for (int i = 0; i < before.Length; ++i)
            {
                Assert.Equal(before[i] | unchecked((int)0xFF000000), pixels[i]);
            }
        }
    }
}
