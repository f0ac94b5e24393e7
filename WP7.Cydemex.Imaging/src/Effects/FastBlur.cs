/*
 * Blurs a packed 32-bit ARGB image stored row after row in an int array, using two separable
 * passes. BlurH filters each row, then BlurV filters each column, both in place on a copy so the
 * source is untouched. Each pass copies one line into a scratch array, runs ComputeBlurArray on it
 * and writes the result back. ComputeBlurArray applies a triangle-weighted moving average through
 * running sums, doing the same work per sample whatever the radius. Blur runs one such filter per
 * direction at the full radius; GaussianBlur runs two at about half the radius each.
 */
using System;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Fast Blur、FastGaussian
    /// </summary>
    public static class FastBlur
    {
        public static int[] Blur(int[] src, int width, int height, int radius)
        {
            // A radius of 0 or below returns an unblurred duplicate of src.
            int[] dst = (int[])src.Clone();

            if (radius > 0)
            {
                BlurH(dst, width, height, radius, false);
                BlurV(dst, width, height, radius, false);
            }

            return dst;
        }

        public static void Blur(int[] src, int[] dst, int width, int height, int radius)
        {
            // dst must hold at least src.Length ints; it is overwritten with src and then blurred
            // in place.
            System.Array.Copy(src, dst, src.Length);

            if (radius > 0)
            {
                BlurH(dst, width, height, radius, false);
                BlurV(dst, width, height, radius, false);
            }
        }


        public static int[] GaussianBlur(int[] src, int width, int height, int radius)
        {
            int[] dst = (int[])src.Clone();

            if (radius > 0)
            {
                BlurH(dst, width, height, radius, true);
                BlurV(dst, width, height, radius, true);
            }

            return dst;
        }

        public static void GaussianBlur(int[] src, int[] dst, int width, int height, int radius)
        {
            System.Array.Copy(src, dst, src.Length);

            if (radius > 0)
            {
                BlurH(dst, width, height, radius, true);
                BlurV(dst, width, height, radius, true);
            }
        }

        private static void BlurH(int[] dst, int width, int height, int radius, bool highQuality)
        {
            // The buffer is replaced by each array ComputeBlurArray returns, and the next row is
            // copied into that one; all of them have length width.
            int[] buffer = new int[width];

            for (int y = 0; y < height; y++)
            {
                int pos = PixelOps.GetPixelPosition(width, height, 0, y);
                // Copies width consecutive ints from the position of pixel (0, y), so each row
                // must be stored contiguously.
                System.Array.Copy(dst, pos, buffer, 0, width);

                if (highQuality)
                {
                    // Splits the radius over two filters, the first rounded up and the second
                    // down: radius 5 gives 3 then 2, radius 1 gives 1 then 0.
                    buffer = ComputeBlurArray(buffer, (int)(radius / 2.0 + 0.5));
                    buffer = ComputeBlurArray(buffer, (int)(radius / 2.0));
                }
                else
                {
                    buffer = ComputeBlurArray(buffer, radius);
                }

                System.Array.Copy(buffer, 0, dst, pos, width);
            }
        }

        private static void BlurV(int[] dst, int width, int height, int radius, bool highQuality)
        {
            int[] buffer = new int[height];

            for (int x = 0; x < width; x++)
            {
                int pos = PixelOps.GetPixelPosition(width, height, x, 0);

                // Stepping by width walks down one column, so rows must follow one another with no
                // padding between them.
                int index = pos;
                for (int i = 0; i < height; i++)
                {
                    buffer[i] = dst[index];
                    index += width;
                }

                if (highQuality)
                {
                    buffer = ComputeBlurArray(buffer, (int)(radius / 2.0 + 0.5));
                    buffer = ComputeBlurArray(buffer, (int)(radius / 2.0));
                }
                else
                {
                    buffer = ComputeBlurArray(buffer, radius);
                }

                index = pos;
                for (int i = 0; i < height; i++)
                {
                    dst[index] = buffer[i];
                    index += width;
                }
            }
        }

        private static int[] ComputeBlurArray(int[] src, int radius)
        {
            int width = src.Length;
            int[] dst = new int[width];
            // wp is the triangle's half-width. Its weights 1, 2, …, wp, …, 2, 1 add up to wp*wp,
            // so dividing by cnt normalizes: radius 2 gives wp 3 and cnt 9.
            int wp = radius + 1;
            int cnt = wp * wp;

            Pixel p;
            Pixel po;
            Pixel pn;

            int norAlpha = 0;
            int norRed = 0;
            int norGreen = 0;
            int norBlue = 0;
            // Starting each sum at cnt/2 makes the later integer division by cnt round to nearest
            // rather than down.
            int outAlpha = cnt >> 1;
            int outRed = cnt >> 1;
            int outGreen = cnt >> 1;
            int outBlue = cnt >> 1;

            // Starts 2*wp steps before the line so the sums fill with the edge value src[0] before
            // the first output. Clamping the indices repeats the edge pixels at both ends. src
            // must hold at least one value, since src[0] is read on the first step.
            for (int inArrayIndex = -wp * 2; inArrayIndex < width; inArrayIndex++)
            {
                int newIndex = inArrayIndex;
                if (newIndex < 0)
                {
                    newIndex = 0;
                }

                // Assigning an int to a Pixel uses Pixel's implicit conversion, so p.A through p.B
                // read the four packed bytes.
                p = src[newIndex];

                newIndex = inArrayIndex + wp;
                if (newIndex < 0)
                {
                    newIndex = 0;
                }
                if (newIndex > width - 1)
                {
                    newIndex = width - 1;
                }
                pn = src[newIndex];

                newIndex = inArrayIndex - wp;
                if (newIndex < 0)
                {
                    newIndex = 0;
                }

                po = src[newIndex];

                if (inArrayIndex >= 0)
                {
                    // Writes this position's result before adding pn. Adding po, subtracting 2*p
                    // and then adding pn is the triangle's second difference, so nor acts as a
                    // slope that out climbs each step.
                    dst[inArrayIndex] = ((outAlpha / cnt) << 24) | ((outRed / cnt) << 16) | ((outGreen / cnt) << 8) | (outBlue / cnt);

                    norAlpha += po.A - (p.A << 1);
                    norRed += po.R - (p.R << 1);
                    norGreen += po.G - (p.G << 1);
                    norBlue += po.B - (p.B << 1);
                }
                else if (inArrayIndex + wp >= 0)
                {
                    norAlpha -= p.A << 1;
                    norRed -= p.R << 1;
                    norGreen -= p.G << 1;
                    norBlue -= p.B << 1;
                }

                // Chained assignment: nor takes pn first, and out then accumulates the updated
                // nor.
                outAlpha += norAlpha += pn.A;
                outRed += norRed += pn.R;
                outGreen += norGreen += pn.G;
                outBlue += norBlue += pn.B;
            }

            return dst;
        }
    }
}
