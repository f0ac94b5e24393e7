/*
 * Index arithmetic and sampling for row-major pixel buffers, where a pixel's position is y * width
 * + x. GetPixelPosition and the integer GetPixel do no range checks. GetSafePixelPosition clamps
 * to the nearest edge pixel, and IsPixelInside and TryPixelPosition test the range. The double
 * GetPixel blends the four surrounding pixels bilinearly in every channel.
 */
namespace WP7.Cydemex.Imaging
{
    public static class PixelOps
    {
        public static int GetPixelPosition(int width, int height, int x, int y)
        {
            return (y * width) + x;
        }

        public static int GetSafePixelPosition(int width, int height, int x, int y)
        {
            // For example, x = -3 becomes 0 and x = width + 5 becomes width - 1, so the position
            // is always inside a non-empty buffer.
            x = x < 0 ? 0 : x >= width ? width - 1 : x;
            y = y < 0 ? 0 : y >= height ? height - 1 : y;

            return (y * width) + x;
        }

        public static Pixel GetPixel(int[] pixels, int width, int height, int x, int y)
        {
            return pixels[y * width + x];
        }

        public static Pixel GetPixel(int[] pixels, int width, int height, double x, double y)
        {
            Pixel pixel = new Pixel();

            x = x < 0 ? 0 : x >= width ? width - 1 : x;
            y = y < 0 ? 0 : y >= height ? height - 1 : y;

            double xRatio,
                   yRatio,
                   xOpposite,
                   yOpposite;

            int iniY = (int)y;
            // On the last row or column the neighbour is the pixel itself, so no read goes past
            // the edge.
            int nextY = iniY == height - 1 ? iniY : iniY + 1;

            yRatio = y - iniY;
            yOpposite = 1 - yRatio;

            int iniX = (int)x;
            int nextX = iniX == width - 1 ? iniX : iniX + 1;

            xRatio = x - iniX;
            xOpposite = 1 - xRatio;

            int rowStart = iniY * width;
            int nextRowStart = nextY * width;
            Pixel ul = pixels[rowStart + iniX];
            Pixel ur = pixels[rowStart + nextX];
            Pixel bl = pixels[nextRowStart + iniX];
            Pixel br = pixels[nextRowStart + nextX];

            // Each channel weights the four neighbours by their distance. For example, with x =
            // 2.25 and a whole-number y, the value is 0.75 of the left pixel plus 0.25 of the
            // right one. The byte cast truncates the result.
            pixel.R = (byte)((yOpposite * ((xOpposite * ul.R) + (xRatio * ur.R)) + (yRatio * ((xOpposite * bl.R) + (xRatio * br.R)))));
            pixel.G = (byte)((yOpposite * ((xOpposite * ul.G) + (xRatio * ur.G)) + (yRatio * ((xOpposite * bl.G) + (xRatio * br.G)))));
            pixel.B = (byte)((yOpposite * ((xOpposite * ul.B) + (xRatio * ur.B)) + (yRatio * ((xOpposite * bl.B) + (xRatio * br.B)))));
            pixel.A = (byte)((yOpposite * ((xOpposite * ul.A) + (xRatio * ur.A)) + (yRatio * ((xOpposite * bl.A) + (xRatio * br.A)))));

            return pixel;
        }
        
        /// <summary>
        /// Packs an opaque pixel (alpha 255).
        /// </summary>
        public static int GetPixelInt(byte r, byte g, byte b)
        {
            return Pixel.ArgbToInt32(255, r, g, b);
        }

        public static bool IsPixelInside(int width, int height, int x, int y)
        {
            bool xInside = (x >= 0 && x < width),
                 yInside = (y >= 0 && y < height);

            return (xInside && yInside);
        }

        public static bool TryPixelPosition(int width, int height, int x, int y, out int position)
        {
            bool xInside = (x >= 0 && x < width),
                 yInside = (y >= 0 && y < height);

            if (xInside && yInside)
            {
                position = (y * width) + x;

                return true;
            }

            // -1 is returned with false so callers cannot mistake it for a real index.
            position = -1;

            return false;
        }

        public static Pixel[] CopyPixels(Pixel[] pixels)
        {
            // Array.Clone gives a new array holding the same elements.
            return (Pixel[])pixels.Clone();
        }

        public static Pixel[] CopyPixels(int[] pixels)
        {
            int totalPixels = pixels.Length;
            Pixel[] copy = new Pixel[totalPixels];

            for (int i = 0; i < totalPixels; ++i)
            {
                // Each int is turned into a Pixel through Pixel's conversion from int.
                copy[i] = pixels[i];
            }

            return copy;
        }
    }
}
