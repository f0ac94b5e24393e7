/*
 * Runs a sliding, roughly circular window across the image and keeps per-channel histograms of the
 * pixels under it. A subclass computes each output pixel from those histograms through the virtual
 * Apply. Execute reads from a copy of the pixels and writes into the bitmap array, so every
 * histogram reflects unmodified source values. For each row it builds the histograms from scratch
 * for the window at column 0. It then slides right one pixel at a time, removing the leftmost disk
 * pixel of each window row and adding the new rightmost one. Subclasses can call GetPercentile
 * from Apply.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.BlurAndSharpen)]
    public abstract class LocalHistogramBaseEffect : BaseEffect
    {
        #region Configurations
        public static Int32PropertyConfiguration AmountConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }
        #endregion

        #region Properties
        private int _amountProperty = AmountConfiguration.DefaultValue;
        /// <summary>
        /// Window radius in pixels, before Execute scales it by PreviewScale.
        /// </summary>
        public int Amount
        {
            get { return _amountProperty; }
            set { _amountProperty = AmountConfiguration.FixValue(value); }
        }
        #endregion
        
        public LocalHistogramBaseEffect()
            : base()
        {
        }

        public LocalHistogramBaseEffect(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal LocalHistogramBaseEffect(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        protected override void Execute()
        {
            //params processed
            int radius = MathHelper.Round(Amount * PreviewScale);

            //local data
            var bitmap = Source;
            var pixelsEdited = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            //filter data
            var pixels = (int[])pixelsEdited.Clone();
            int px0, px1;

            // diffx[d] is the half-width of the disk at vertical distance d, the largest x with x
            // * x + d * d <= maxRadius. Since x = 0 always qualifies, every entry gets set, and
            // the entries never grow as d increases.
            var diffx = new int[radius + 1];
            // maxRadius works out to radius * radius + radius. Radius 2 gives 27 / 4 = 6, so diffx
            // becomes 2, 2, 1 and the full disk holds 3 + 5 + 5 + 5 + 3 = 21 pixels.
            int maxRadius = ((radius * 2 + 1) * (radius * 2 + 1) + 2) / 4;

            int x, y;
            for (y = 0; y <= radius; y++)
            {
                for (x = 0; x <= radius; x++)
                {
                    if (x * x + y * y <= maxRadius)
                    {
                        diffx[y] = x;
                    }
                }
            }

            //pre-calculate area for radius
            int area = GetMaxAreaForRadius(radius);

            //apply
            int at0 = 0;
            int i;
            byte r, g, b;
            for (y = 0; y < height && !Cancelled; y++)
            {
                var histR = new int[256];
                var histG = new int[256];
                var histB = new int[256];

                // Counts the pixels actually in the window. Near the image edges it is smaller
                // than the full disk, and it is the area passed to Apply.
                int pixelArea = 0;

                int yb = -Math.Min(radius, y);
                // yb and yf clip the window's rows to the image, so they stay fixed for the whole
                // row.
                int yf = Math.Min(radius, (height - 1) - y);

                int lb = -Math.Min(radius, 0);
                // At column 0 the window can reach only to the right, from column 0 up to at most
                // radius.
                int rb = Math.Min(radius, width - 1);

                at0 = y * width;

                int yy;
                int xx;
                for (yy = yb; yy <= yf; yy++)
                {
                    int pixelRow = (y + yy) * width + lb;
                    for (xx = lb; xx <= rb; xx++)
                    {
                        px0 = pixels[pixelRow];
                        if (xx * xx + yy * yy <= maxRadius)
                        {
                            r = (byte)(px0 >> 16);
                            g = (byte)(px0 >> 8);
                            b = (byte)(px0);

                            histR[r]++;
                            histG[g]++;
                            histB[b]++;

                            pixelArea++;
                        }
                        pixelRow++;
                    }
                }

                for (x = 0; x < width; x++)
                {
                    px0 = pixels[at0];
                    r = (byte)(px0 >> 16);
                    g = (byte)(px0 >> 8);
                    b = (byte)(px0);

                    //process histogramas
                    pixelsEdited[at0] = Apply(r, g, b, pixelArea, histR, histG, histB);

                    //update edges
                    lb = -Math.Min(radius, x);
                    // rb allows radius + 1 because the pixel being added lies one column past the
                    // current disk edge.
                    rb = Math.Min(radius + 1, (width - 1) - x);

                    //skip rows above without a left pixel
                    for (i = -1; i >= yb; i--)
                    {
                        if (-diffx[-i] >= lb)
                        {
                            break;
                        }
                    }

                    //update next if has
                    for (; i >= yb; i--)
                    {
                        var dx = diffx[-i];

                        // at0 + i * width is the same column i rows away. Subtracting dx lands on
                        // that row's leftmost disk pixel, which leaves the window on the move.
                        var pixelRowPos = at0 + i * width - dx;
                        px1 = pixels[pixelRowPos];
                        r = (byte)(px1 >> 16);
                        g = (byte)(px1 >> 8);
                        b = (byte)(px1);
                        histR[r]--;
                        histG[g]--;
                        histB[b]--;
                        pixelArea--;
                    }

                    //skip rows above without a right pixel
                    for (i = -1; i >= yb; i--)
                    {
                        if (diffx[-i] + 1 <= rb)
                        {
                            break;
                        }
                    }

                    //update next if exists
                    for (; i >= yb; i--)
                    {
                        var dx = diffx[-i];

                        // dx + 1 is the first column beyond the row's current right edge, and that
                        // pixel enters the window.
                        var pixelRowPos = at0 + i * width + dx + 1;
                        px1 = pixels[pixelRowPos];
                        r = (byte)(px1 >> 16);
                        g = (byte)(px1 >> 8);
                        b = (byte)(px1);
                        histR[r]++;
                        histG[g]++;
                        histB[b]++;
                        pixelArea++;
                    }

                    //skip rows below without a left pixel
                    for (i = 0; i <= yf; i++)
                    {
                        if (-diffx[i] >= lb)
                        {
                            break;
                        }
                    }

                    //update frontier
                    for (; i <= yf; i++)
                    {
                        var dx = diffx[i];

                        var pixelRowPos = at0 + i * width - dx;
                        px1 = pixels[pixelRowPos];
                        r = (byte)(px1 >> 16);
                        g = (byte)(px1 >> 8);
                        b = (byte)(px1);
                        histR[r]--;
                        histG[g]--;
                        histB[b]--;
                        pixelArea--;
                    }

                    //skip rows below without a right pixel
                    for (i = 0; i <= yf; i++)
                    {
                        if (diffx[i] + 1 <= rb)
                        {
                            break;
                        }
                    }

                    //update frontier if has
                    for (; i <= yf; i++)
                    {
                        int dx = diffx[i];

                        var pixelRowPos = at0 + i * width + dx + 1;
                        px1 = pixels[pixelRowPos];
                        r = (byte)(px1 >> 16);
                        g = (byte)(px1 >> 8);
                        b = (byte)(px1);
                        histR[r]++;
                        histG[g]++;
                        histB[b]++;
                        pixelArea++;
                    }

                    at0++;
                }

                //update progress
                progress = (int)(((y+1) * 100.0) / height);
                if ((progress % 5) == 0)
                {
                    UpdateProgress(progress);
                }
            }

            GCHelper.Collect(pixels);
        }

        /// <summary>
        /// The default returns the pixel unchanged with alpha forced to 0xff, so the base class
        /// alone produces an opaque copy. area is the live pixel count, and hr, hg and hb are the
        /// current window's histograms.
        /// </summary>
        public virtual int Apply(byte r, byte g, byte b, int area, int[] hr, int[] hg, int[] hb)
        {
            return unchecked((int)0xff000000 | (r << 16) | (g << 8) | (b));
        }

        /// <summary>
        /// Counts the full disk for a radius, using the same maxRadius test as Execute. Radius 2
        /// gives 21.
        /// </summary>
        private int GetMaxAreaForRadius(int radius)
        {
            int area = 0;
            int maxRadius = ((radius * 2 + 1) * (radius * 2 + 1) + 2) / 4;
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {
                    if (x * x + y * y <= maxRadius)
                    {
                        area++;
                    }
                }
            }
            return area;
        }

        public int GetPercentile(int percentile, int area, int[] hr, int[] hg, int[] hb)
        {
            // ha is the rank to reach, rounded. Area 21 at percentile 50 gives 10.5 + 0.5, so 11.
            int ha = (int)(((double)area * (double)percentile) / 100.0f + 0.5);
            int i = 0, j = 0;
            // Empty low bins are skipped first, so with ha 0 the channel result is the lowest
            // value present.
            for (; i < 0xff && hr[i] == 0; i++)
            {
            }
            // The loop stops with i one past the bin where the running count reaches ha, because i
            // advances after the count is added. Every scan stops at 255.
            for (; i < 0xff && j < ha; i++)
            {
                j += hr[i];
            }

            int n = 0, k = 0;
            for (; n < 0xff && hg[n] == 0; n++)
            {
            }
            for (; n < 0xff && k < ha; n++)
            {
                k += hg[n];
            }

            int m = 0, l = 0;
            for (; m < 0xff && hb[m] == 0; m++)
            {
            }
            for (; m < 0xff && l < ha; m++)
            {
                l += hb[m];
            }

            // The three scan indexes become the red, green and blue of an opaque pixel.
            return unchecked((int)0xff000000 | (i << 16) | (n << 8) | (m));
        }
    }
}
