/*
 * Reduces a photo to a few flat colours. Execute first runs a Median pass of strength Details on
 * the bitmap. It then samples roughly a 25 by 25 grid of pixels into three small palettes, grouped
 * by which channel (red, green or blue) is strictly largest. A second pass walks every pixel in
 * row order and replaces it with the first entry of its family whose channels all lie within step
 * of it. Levels sets both the palette capacity and that tolerance, and Execute reads both
 * properties each time it runs.
 */
using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Filter, true)]
    public class Cutout : BaseEffect
    {
        #region property configurations

        public static Int32PropertyConfiguration LevelsConfiguration
        {
            get { return new Int32PropertyConfiguration(4, 2, 8); }
        }

        public static Int32PropertyConfiguration DetailsConfiguration
        {
            get { return new Int32PropertyConfiguration(5, 2, 10); }
        }

        #endregion

        #region private properties

        private int _levelsProperty = LevelsConfiguration.DefaultValue;
        private int _detailsProperty = DetailsConfiguration.DefaultValue;

        #endregion
       
        #region effect properties

        /// <summary>
        /// Execute uses Levels twice: range = Levels * 2 sizes each palette, and step = 255 /
        /// Levels is the per-channel match tolerance, so a larger Levels allows more colours that
        /// are matched more tightly.
        /// </summary>
        public int Levels
        {
            get { return _levelsProperty; }
            set { _levelsProperty = LevelsConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Execute passes this value unchanged as Median.Amount; what the number does inside the
        /// median pass is decided by Median.
        /// </summary>
        public int Details
        {
            get { return _detailsProperty; }
            set { _detailsProperty = DetailsConfiguration.FixValue(value); }
        }

        #endregion

        #region constructors

        public Cutout()
        {
        }

        public Cutout(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        /// <summary>
        /// Lets Cutout run as a sub-step of a master effect, the same way Execute below runs Median
        /// with progress bounds 0 and 60.
        /// </summary>
        internal Cutout(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region effect impl

        protected override void Initialize()
        {

        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            //median filter does cutout of all pixels
            Median median = new Median(this, bitmap, 0, 60);
            median.Amount = Details;
            median.Apply();

            //we need pixels to be adjusted by current palette
            int index = 0;

            int range = (Levels * 2);
            // Because range / 2 is integer division, it gives back Levels, so step is 255 /
            // Levels: 63.75 for Levels 4, 127.5 for Levels 2 and 31.875 for Levels 8, before
            // MathHelper.Round.
            int step = MathHelper.Round(255.0 / (range / 2));

            // These are parallel arrays: entry i of a family is the colour (R[i], G[i], B[i]), and
            // only the first Count entries of each family are filled.
            byte[] reddishR = new byte[range];
            byte[] reddishG = new byte[range];
            byte[] reddishB = new byte[range];

            byte[] greenishR = new byte[range];
            byte[] greenishG = new byte[range];
            byte[] greenishB = new byte[range];


            byte[] bluishR = new byte[range];
            byte[] bluishG = new byte[range];
            byte[] bluishB = new byte[range];

            int[] reddishTotals = new int[range];
            int[] greenishTotals = new int[range];
            int[] bluishTotals = new int[range];

            //finding colors
            int reddishCount = 0;
            int greenishCount = 0;
            int bluishCount = 0;

            //we sample a grid of about 25 by 25 pixels to get colours
            int stepY = Math.Max(1, height / 25);
            int stepX = Math.Max(1, width / 25);
            for (int y = 0; y < height; y += stepY)
            {
                for (int x = 0; x < width; x += stepX)
                {
                    index = PixelOps.GetPixelPosition(width, height, x, y);

                    //get pixel componentes
                    int pixel = pixels[index];

                    //separate pixel components
                    byte r = (byte)(pixel >> 16);
                    // Bits 16-23 hold red, 8-15 green and 0-7 blue; each byte cast keeps only the
                    // low 8 bits of its shift, so alpha is dropped.
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;


                    //find biggest
                    if (r > g && r > b)
                    {
                        // The first colour of a family is stored with no range check, because
                        // there is nothing yet to compare it against.
                        if (reddishCount == 0)
                        {
                            reddishR[reddishCount] = r;
                            reddishG[reddishCount] = g;
                            reddishB[reddishCount] = b;
                            reddishTotals[reddishCount]++;
                            reddishCount++;

                        }
                        else
                        {
                            bool inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < reddishCount; ci++)
                            {
                                if (IsInsideColorRange(reddishR[ci], reddishG[ci], reddishB[ci], r, g, b, step))
                                {
                                    reddishTotals[reddishCount]++;
                                    inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!inserted && reddishCount < range - 1)
                            {
                                reddishR[reddishCount] = r;
                                reddishG[reddishCount] = g;
                                reddishB[reddishCount] = b;
                                reddishTotals[reddishCount]++;
                                reddishCount++;
                            }
                        }
                    }
                    else if (g > r && g > b)
                    {
                        // The green branch, and the blue branch below it, mirror the red branch,
                        // each with its own arrays and count.
                        if (greenishCount == 0)
                        {
                            greenishR[greenishCount] = r;
                            greenishG[greenishCount] = g;
                            greenishB[greenishCount] = b;
                            greenishTotals[greenishCount]++;
                            greenishCount++;

                        }
                        else
                        {
                            bool inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < greenishCount; ci++)
                            {
                                if (IsInsideColorRange(greenishR[ci], greenishG[ci], greenishB[ci], r, g, b, step))
                                {
                                    greenishTotals[greenishCount]++;
                                    inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!inserted && greenishCount < range - 1)
                            {
                                greenishR[greenishCount] = r;
                                greenishG[greenishCount] = g;
                                greenishB[greenishCount] = b;
                                greenishTotals[greenishCount]++;
                                greenishCount++;
                            }
                        }

                    }
                    else if (b > r && b > g)
                    {
                        if (bluishCount == 0)
                        {
                            bluishR[bluishCount] = r;
                            bluishG[bluishCount] = g;
                            bluishB[bluishCount] = b;
                            bluishTotals[bluishCount]++;
                            bluishCount++;

                        }
                        else
                        {
                            bool inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < bluishCount; ci++)
                            {
                                if (IsInsideColorRange(bluishR[ci], bluishG[ci], bluishB[ci], r, g, b, step))
                                {
                                    bluishTotals[bluishCount]++;
                                    inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!inserted && bluishCount < range - 1)
                            {
                                bluishR[bluishCount] = r;
                                bluishG[bluishCount] = g;
                                bluishB[bluishCount] = b;
                                bluishTotals[bluishCount]++;
                                bluishCount++;
                            }
                        }
                    }

                }
            }

            //apply palettes
            index = 0;
            // Here index simply counts up across rows, which matches the row-major layout of
            // Pixels. Cancellation is checked only between rows, so the rows after that point are
            // left without palette replacement.
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    //get pixel componentes
                    int pixel = pixels[index];
                    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;

                    if (r > g && r > b)
                    {
                        // The first matching entry wins, so sampling order (top-left first)
                        // decides between overlapping colours. A pixel that matches no entry keeps
                        // its own channels and only gets alpha forced to 0xFF.
                        for (int j = 0; j < reddishCount; j++)
                        {
                            if (IsInsideColorRange(reddishR[j], reddishG[j], reddishB[j], r, g, b, step))
                            {
                                r = reddishR[j];
                                g = reddishG[j];
                                b = reddishB[j];
                                break;
                            }
                        }
                    }
                    else if (g > r && g > b)
                    {
                        for (int j = 0; j < greenishCount; j++)
                        {
                            if (IsInsideColorRange(greenishR[j], greenishG[j], greenishB[j], r, g, b, step))
                            {
                                r = greenishR[j];
                                g = greenishG[j];
                                b = greenishB[j];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Everything that is not strictly red- or green-dominant lands here,
                        // including greys and ties, and is matched against the bluish palette.
                        for (int j = 0; j < bluishCount; j++)
                        {
                            if (IsInsideColorRange(bluishR[j], bluishG[j], bluishB[j], r, g, b, step))
                            {
                                r = bluishR[j];
                                g = bluishG[j];
                                b = bluishB[j];
                                break;
                            }
                        }
                    }

                    //write result back
                    pixels[index] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
                    index++;
                }

                // This maps the first row to just over 30 and the last row to 100. UpdateProgress
                // fires only when the integer value is a multiple of 5, so consecutive rows may
                // repeat a value while other values are never reported.
                progress = (int)((y + 1) * 70.0 / height + 30);
                if (progress % 5 == 0) UpdateProgress(progress);
            }
        }

        /// <summary>
        /// Returns true when each channel of the first colour lies within threshold of the matching
        /// channel of the second, with both limits inclusive. For example, (200, 50, 50) against
        /// (240, 60, 30) with threshold 64 differs by 40, 10 and 20, so it matches. The test is
        /// symmetric in the two colours, and it is done in int so b2 - threshold can go below zero
        /// without wrapping.
        /// </summary>
        private bool IsInsideColorRange(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2, int threshold)
        {

            if (b1 >= (b2 - threshold) && b1 <= (b2 + threshold) && g1 >= (g2 - threshold) && g1 <= (g2 + threshold) && r1 >= (r2 - threshold) && r1 <= (r2 + threshold))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        #endregion

    }
}
