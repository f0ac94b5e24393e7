/*
 * Static helpers that create, transform, crop and convert WriteableBitmaps. The pixel-level
 * routines read and write the bitmap's Pixels int array in row-major order, with
 * PixelOps.GetPixelPosition giving y * width + x, and then call Invalidate. Scaling, rotating and
 * flipping take a different path: they render the source through a temporary Image control with a
 * transform onto a new WriteableBitmap, then detach the source and hand the control to
 * GCHelper.Collect. CropToAspectRatio chains CalculateAspectRatioRect into Crop. ConvertToAscii
 * measures one character cell with a TextBlock and maps one sampled pixel per cell to a character.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;

namespace WP7.Cydemex.Imaging
{
    public static class BitmapOps
    {
        #region Pattern & Noise
        /// <summary>
        /// The same seed always gives the same pixels. Next(0, int.MaxValue) stays below 2^31, so
        /// bit 31 is never set and each pixel's alpha byte is between 0 and 127.
        /// </summary>
        public static WriteableBitmap GenerateNoiseBitmap(int width, int height, int seed)
        {
            WriteableBitmap result = new WriteableBitmap(width, height);
            Random random = new Random(seed);
            int[] pixels = result.Pixels;
            // index is the flat index across rows, always equal to y * width + x.
            int index = 0;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x, ++index)
                {
                    try
                    {
                        pixels[index] = random.Next(0, int.MaxValue);
                    }
                    catch (Exception)
                    {
                        pixels[index] = 0;
                    }
                }
            }

            result.Invalidate();
            return result;
        }

        /// <summary>
        /// Tiles the pattern from the top-left corner. For example, with a 4-pixel-wide pattern,
        /// result column 9 reads pattern column 9 % 4 = 1. A pattern with zero width or height
        /// makes the modulo throw DivideByZeroException.
        /// </summary>
        public static WriteableBitmap GenerateBitmapWithPattern(int width, int height, WriteableBitmap pattern)
        {
            int[] patternPixels = pattern.Pixels;
            int patternWidth = pattern.PixelWidth;
            int patternHeight = pattern.PixelHeight;

            WriteableBitmap result = new WriteableBitmap(width, height);
            int[] resultPixels = result.Pixels;
            int resultWidth = width,
                resultHeight = height;
            int resultIndex = 0;
            int patternIndex;

            for (int y = 0; y < resultHeight; ++y)
            {
                for (int x = 0; x < resultWidth; ++x)
                {
                    patternIndex = PixelOps.GetPixelPosition(patternWidth, patternHeight, x % patternWidth, y % patternHeight);
                    resultPixels[resultIndex] = patternPixels[patternIndex];

                    ++resultIndex;
                }
            }

            result.Invalidate();

            return result;
        }
        #endregion

        #region Transformations
        /// <summary>
        /// With constrainProportions, one scale factor is used: the smaller of the two ratios. For
        /// example, 800x600 into 400x400 gives min(0.5, 0.667) = 0.5, and a 400x300 result. Without
        /// it, the image is stretched to exactly maxWidth by maxHeight. A box larger than the image
        /// enlarges it.
        /// </summary>
        public static WriteableBitmap AdjustBitmapSize(this WriteableBitmap bitmap, int maxWidth, int maxHeight, bool constrainProportions)
        {
            double scaleX,
                   scaleY;
            int originalWidth = bitmap.PixelWidth,
                originalHeight = bitmap.PixelHeight;

            if (constrainProportions)
            {
                scaleX = scaleY = Math.Min((double)maxWidth / originalWidth,
                                           (double)maxHeight / originalHeight);
            }
            else
            {
                scaleX = (double)maxWidth / originalWidth;
                scaleY = (double)maxHeight / originalHeight;
            }

            // Only the constrained case rounds, using MathHelper.Round. The unconstrained size
            // equals the box, so the scales computed above already map the image onto it exactly.
            int newWidth = !constrainProportions ? maxWidth : MathHelper.Round(originalWidth * scaleX);
            int newHeight = !constrainProportions ? maxHeight : MathHelper.Round(originalHeight * scaleY);
            Image imageControl = new Image();
            imageControl.Source = bitmap;

            // Centre 0,0 scales about the top-left corner, so the scaled image starts at the
            // result's origin.
            ScaleTransform transform = new ScaleTransform();
            transform.CenterX = 0;
            transform.CenterY = 0;
            transform.ScaleX = scaleX;
            transform.ScaleY = scaleY;

            WriteableBitmap result = new WriteableBitmap(newWidth, newHeight);
            result.Render(imageControl, transform);
            result.Invalidate();
            // The control's reference to the source bitmap is cleared before the control is handed
            // to GCHelper.Collect.
            imageControl.Source = null;
            GCHelper.Collect(imageControl);

            return result;
        }

        /// <summary>
        /// Rotating +90 degrees about (h/2, h/2) maps (x, y) to (h - y, x), which fits exactly in
        /// the h-by-w result. For a 4x2 image, the top-left corner (0,0) lands at (2,0), the
        /// top-right corner of the 2-wide result.
        /// </summary>
        public static WriteableBitmap RotateBitmap90CW(WriteableBitmap bitmap)
        {
            int originalWidth = bitmap.PixelWidth,
                originalHeight = bitmap.PixelHeight;

            Image imageControl = new Image();
            imageControl.Source = bitmap;

            RotateTransform transform = new RotateTransform();
            transform.CenterX = originalHeight / 2.0;
            transform.CenterY = originalHeight / 2.0;
            transform.Angle = 90.0;

            WriteableBitmap result = new WriteableBitmap(originalHeight, originalWidth);
            result.Render(imageControl, transform);
            result.Invalidate();
            imageControl.Source = null;
            GCHelper.Collect(imageControl);

            return result;
        }

        /// <summary>
        /// Rotating -90 degrees about (w/2, w/2) maps (x, y) to (y, w - x). For a 4x2 image, the
        /// top-left corner (0,0) lands at (0,4), the bottom-left corner of the 2x4 result.
        /// </summary>
        public static WriteableBitmap RotateBitmap90CCW(WriteableBitmap bitmap)
        {
            int originalWidth = bitmap.PixelWidth,
                originalHeight = bitmap.PixelHeight;

            Image imageControl = new Image();
            imageControl.Source = bitmap;

            RotateTransform transform = new RotateTransform();
            transform.CenterX = originalWidth / 2.0;
            transform.CenterY = originalWidth / 2.0;
            transform.Angle = -90.0;

            WriteableBitmap result = new WriteableBitmap(originalHeight, originalWidth);
            result.Render(imageControl, transform);
            result.Invalidate();
            imageControl.Source = null;
            GCHelper.Collect(imageControl);

            return result;
        }

        /// <summary>
        /// A scale of -1 about the centre maps x to width - x, and the same holds vertically.
        /// Setting both flags gives a 180-degree turn. Setting neither renders an unchanged copy of
        /// the same size.
        /// </summary>
        public static WriteableBitmap Flip(WriteableBitmap bitmap, bool horizontal, bool vertical)
        {
            int originalWidth = bitmap.PixelWidth,
                originalHeight = bitmap.PixelHeight;

            Image imageControl = new Image();
            imageControl.Source = bitmap;

            ScaleTransform transform = new ScaleTransform();

            if (horizontal)
            {
                transform.CenterX = originalWidth / 2.0;
                transform.ScaleX = -1;
            }

            if (vertical)
            {
                transform.CenterY = originalHeight / 2.0;
                transform.ScaleY = -1;
            }

            WriteableBitmap result = new WriteableBitmap(originalWidth, originalHeight);
            result.Render(imageControl, transform);
            result.Invalidate();
            imageControl.Source = null;
            GCHelper.Collect(imageControl);

            return result;
        }

        /// <summary>
        /// The result is always width by height. If x or y lies beyond the source, it is returned
        /// without any pixels written. A region that hangs off the right or bottom edge is clipped.
        /// For example, x = 80 with width 50 on a 100-wide source copies 20 columns and leaves the
        /// rest of each result row unwritten.
        /// </summary>
        public static WriteableBitmap Crop(WriteableBitmap bitmap, int x, int y, int width, int height)
        {
            WriteableBitmap result = new WriteableBitmap(width, height);
            int[] originalPixels = bitmap.Pixels;
            int[] resultPixels = result.Pixels;
            int originalWidth = bitmap.PixelWidth,
                originalHeight = bitmap.PixelHeight;
            int resultWidth = width,
                resultHeight = height;
            int originalPixelPos = 0,
                resultPixelPos = 0;

            if (x >= originalWidth || y >= originalHeight)
            {
                return result;
            }

            if ((x + resultWidth) > originalWidth)
            {
                resultWidth = originalWidth - x;
            }

            if ((y + resultHeight) > originalHeight)
            {
                resultHeight = originalHeight - y;
            }

            for (int yy = 0; yy < resultHeight; ++yy)
            {
                originalPixelPos = PixelOps.GetPixelPosition(originalWidth, originalHeight, x, y + yy);
                // The row start uses the full requested width, not the clipped resultWidth,
                // because that width is the result's stride.
                resultPixelPos = PixelOps.GetPixelPosition(width, height, 0, yy);

                for (int xx = 0; xx < resultWidth; ++xx)
                {
                    resultPixels[resultPixelPos] = originalPixels[originalPixelPos];

                    ++originalPixelPos;
                    ++resultPixelPos;
                }
            }

            result.Invalidate();

            return result;
        }

        /// <summary>
        /// Returns the largest centred rectangle with the chosen ratio, with the ratio's long side
        /// along the bitmap's long side. For example, 800x600 with SixteenNine keeps the width at
        /// 800, and the height becomes 800 * 0.5625 = 450, giving Rect(0, 75, 800, 450).
        /// </summary>
        public static Rect CalculateAspectRatioRect(this WriteableBitmap bitmap, AspectsRatios aspectRatioOption)
        {
            int width = bitmap.PixelWidth,
                height = bitmap.PixelHeight;

            if (aspectRatioOption == AspectsRatios.None)
            {
                return new Rect(0, 0, width, height);
            }

            int ratioWidth = 0,
                ratioHeight = 0;

            switch (aspectRatioOption)
            {
                case AspectsRatios.OneOne:
                    {
                        ratioWidth = 1;
                        ratioHeight = 1;
                        break;
                    }
                case AspectsRatios.FourThree:
                    {
                        ratioWidth = 4;
                        ratioHeight = 3;
                        break;
                    }
                case AspectsRatios.ThreeTwo:
                    {
                        ratioWidth = 3;
                        ratioHeight = 2;
                        break;
                    }
                case AspectsRatios.SixteenNine:
                    {
                        ratioWidth = 16;
                        ratioHeight = 9;
                        break;
                    }
            }

            // flip works in a landscape frame for portrait bitmaps: aspect is always short side
            // over long side, and the sides are swapped back afterwards.
            bool flip = width < height;
            double aspect = flip ? ((double)width / height) : ((double)height / width);
            double targetAspect = ((double)ratioHeight / ratioWidth);
            double currentW = (flip) ? height : width,
                   currentH = (flip) ? width : height;


            // An aspect below the target means the image is too elongated, so the long side is
            // shortened. For example, 1000x300 at 4:3 has aspect 0.3 < 0.75, so the width becomes
            // 300 / 0.75 = 400 and x = (1000 - 400) / 2 = 300.
            if (aspect < targetAspect)
            {
                // Fit on width
                currentW = currentH / targetAspect;
            }
            else
            {
                // Fit on height
                currentH = currentW * targetAspect;
            }

            if (flip)
            {
                double temp = currentW;
                currentW = currentH;
                currentH = temp;
            }

            double x = 0,
                   y = 0;

            // Only an axis whose size changed, judged after truncation to int, gets a centring
            // offset.
            if ((int)currentW != width)
            {
                x = (width - currentW) / 2;
            }

            if ((int)currentH != height)
            {
                y = (height - currentH) / 2;
            }

            return new Rect(x, y, currentW, currentH);
        }

        public static WriteableBitmap CropToAspectRatio(this WriteableBitmap bitmap, AspectsRatios aspectRatio)
        {
            Rect rect = CalculateAspectRatioRect(bitmap, aspectRatio);

            // The int casts truncate. For example, a width of 437.5 becomes 437 and an x of 1.5
            // becomes 1.
            return Crop(bitmap, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
        #endregion

        #region Conversions
        /// <summary>
        /// Returns an empty string if the alphabet is empty or the measured cell has no size.
        /// Dividing the cell by scale makes cells smaller as scale grows. For example, a 10x20 cell
        /// at scale 2 becomes 5x10 pixels, so a 100x100 image gives 20 characters on each of 10
        /// lines.
        /// </summary>
        public static string ConvertToAscii(WriteableBitmap bitmap, string alphabet, FontFamily fontFamily, double fontSize, double scale)
        {
            string result = string.Empty;

            TextBlock text = new TextBlock();
            text.FontFamily = fontFamily;
            text.FontSize = fontSize;
            text.Text = " ";

            // NOTE: must call UpdateLayout in order to know ActualWidth and ActualHeight
            text.UpdateLayout();

            double charWidth = text.ActualWidth / scale;
            double charHeight = text.ActualHeight / scale;
            GCHelper.Collect(text);

            if (alphabet != string.Empty && charWidth > 0 && charHeight > 0)
            {
                int[] pixels = bitmap.Pixels;
                int width = bitmap.PixelWidth,
                    height = bitmap.PixelHeight;
                int k = 0;
                int charsPerLine = (int)(width / charWidth),
                    totalLines = (int)(height / charHeight);
                // Each line holds charsPerLine bytes plus 2 for CR LF, except the last line; e.g.
                // 3 lines of 10 characters need 12 * 3 − 2 = 34 bytes. No whole line gives no bytes.
                byte[] buffer = new byte[Math.Max(0, (charsPerLine + 2) * totalLines - 2)];
                // The alphabet is used as UTF-8 bytes, so each dictionary entry is one byte.
                byte[] dictionary = Encoding.UTF8.GetBytes(alphabet);
                int pixel;
                byte a, r, g, b;
                double intensity;
                // step splits 0 to 256 into equal bands, one per entry. With 8 entries, step is
                // 32, so intensity 200 selects entry 6 and 255 selects entry 7.
                double step = 256.0 / dictionary.Length;

                for (int y = 0; y < totalLines; ++y)
                {
                    if (y > 0)
                    {
                        // CR LF comes before every line except the first, which matches the buffer
                        // size above.
                        buffer[k++] = 13;
                        buffer[k++] = 10;
                    }

                    for (int x = 0; x < charsPerLine; ++x)
                    {
                        // Each cell is represented by its top-left pixel only; no averaging is
                        // done.
                        pixel = pixels[PixelOps.GetPixelPosition(width, height, (int)(x * charWidth), (int)(y * charHeight))];

                        a = (byte)(pixel >> 24);
                        r = (byte)(pixel >> 16);
                        g = (byte)(pixel >> 8);
                        b = (byte)pixel;

                        // The weights 306, 601 and 117 sum to 1024, so shifting right by 10 gives
                        // luminance from 0 to 255. Multiplying by a / 255 makes transparent pixels
                        // count as 0, which selects the first entry.
                        intensity = (((r * 306) + (g * 601) + (b * 117)) >> 10) * a / 255.0;

                        buffer[k] = dictionary[(int)(intensity / step)];

                        ++k;
                    }
                }

                result = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            }

            return result;
        }
        #endregion
    }
}
