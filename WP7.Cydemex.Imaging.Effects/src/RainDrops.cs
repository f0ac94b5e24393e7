/*
 * Paints raindrops that act like small lenses over the image. Initialize copies the settings into
 * fields, with drop sizes scaled by PreviewScale, and allocates an occupancy grid. Execute relies
 * on those fields: it seeds a Random with Seed and places Amount drops one at a time. For each
 * drop it tries random centres until CanBeDropped finds a free square. CreateRainDrop then draws
 * the refracted, shaded disc from the bitmap into _copy and smooths it back into the bitmap.
 * Finally SetDropStatus marks the square as taken, so later drops cannot land on it.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Distort, true, true)]
    public class RainDrops : BaseEffect
    {
        /// <summary>
        /// Occupancy grid indexed [x, y] and sized to the source; a cell is true where the square
        /// of an already placed drop covers that pixel.
        /// </summary>
        private bool[,] _status;
        private int _minDropSize;
        private int _maxDropSize;
        private int _amount;
        private double _coefficient;
        private bool _limitArea;
        private int _width;
        private int _height;
        /// <summary>
        /// _dst is the bitmap's own pixel array and receives the output. _copy is a same-size
        /// buffer that starts as a snapshot of _dst and takes each drop's refracted disc before
        /// that disc is smoothed back into _dst.
        /// </summary>
        private int[] _dst, _copy;

        public static Int32PropertyConfiguration MinimumDropSizeConfiguration
        {
            get { return new Int32PropertyConfiguration(10, 0, 200); }
        }

        private int _minimumDropSizeProperty = MinimumDropSizeConfiguration.DefaultValue;

        public static Int32PropertyConfiguration MaximumDropSizeConfiguration
        {
            get { return new Int32PropertyConfiguration(50, 0, 200); }
        }

        private int _maximumDropSizeProperty = MaximumDropSizeConfiguration.DefaultValue;

        public static Int32PropertyConfiguration AmountConfiguration
        {
            get { return new Int32PropertyConfiguration(50, 10, 300); }
        }

        private int _amountProperty = AmountConfiguration.DefaultValue;

        public static DoublePropertyConfiguration CoefficientConfiguration
        {
            get { return new DoublePropertyConfiguration(1, 0.01, 5); }
        }

        private double _coefficientProperty = CoefficientConfiguration.DefaultValue;

        public static BooleanPropertyConfiguration LimitAreaConfiguration
        {
            get { return new BooleanPropertyConfiguration(true); }
        }

        private bool _limitAreaProperty = LimitAreaConfiguration.DefaultValue;

        public static Int32PropertyConfiguration SeedConfiguration
        {
            get { return new Int32PropertyConfiguration(0); }
        }

        private int _seedProperty = SeedConfiguration.DefaultValue;

        public RainDrops()
        {
        }

        public RainDrops(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal RainDrops(
            BaseEffect master,
            WriteableBitmap bitmap,
            int progressBegin,
            int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        public int MinimumDropSize
        {
            get
            {
                return _minimumDropSizeProperty;
            }

            set
            {
                _minimumDropSizeProperty = MinimumDropSizeConfiguration.FixValue(value);
            }
        }

        public int MaximumDropSize
        {
            get
            {
                return _maximumDropSizeProperty;
            }

            set
            {
                _maximumDropSizeProperty = MaximumDropSizeConfiguration.FixValue(value);
            }
        }

        public int Amount
        {
            get
            {
                return _amountProperty;
            }

            set
            {
                _amountProperty = AmountConfiguration.FixValue(value);
            }
        }

        public double Coefficient
        {
            get
            {
                return _coefficientProperty;
            }

            set
            {
                _coefficientProperty = CoefficientConfiguration.FixValue(value);
            }
        }

        public bool LimitArea
        {
            get
            {
                return _limitAreaProperty;
            }

            set
            {
                _limitAreaProperty = LimitAreaConfiguration.FixValue(value);
            }
        }

        public int Seed
        {
            get
            {
                return _seedProperty;
            }

            set
            {
                _seedProperty = SeedConfiguration.FixValue(value);
            }
        }

        protected override void Initialize()
        {
            _status = new bool[SourceWidth, SourceHeight];
            _minDropSize = MathHelper.Round(MinimumDropSize*PreviewScale);
            _maxDropSize = MathHelper.Round(MaximumDropSize*PreviewScale);
            // Random.Next(min, max) throws when min exceeds max and returns only min when they are
            // equal, so max is raised to min + 1. For example, a minimum of 50 and a maximum of 20
            // leave 50 as the only possible size.
            if (_minDropSize >= _maxDropSize)
            {
                _maxDropSize = _minDropSize + 1;
            }

            _amount = Amount;
            _coefficient = Coefficient;
            _limitArea = LimitArea;
            _width = SourceWidth;
            _height = SourceHeight;
            // The buffers are cleared here and only filled in Execute.
            _dst = null;
            _copy = null;
        }

        protected override void Execute()
        {
            WriteableBitmap bitmap = Source;
            _dst = bitmap.Pixels;

            int progress = 0;
            _copy = (int[])_dst.Clone();
            Random random = new Random(Seed);

            for (int i = 0; i < _amount; i++)
            {
                int count = 0;
                bool created;
                int x, y, dropSize;
                do
                {
                    // Centres are drawn from 0 to _width - 2 and from 0 to _height - 2, because
                    // Random.Next excludes its bound; dropSize likewise stops at _maxDropSize - 1.
                    x = random.Next(_width - 1);
                    y = random.Next(_height - 1);
                    dropSize = random.Next(_minDropSize, _maxDropSize);
                    created = CreateRainDrop(x, y, dropSize);
                    count++;
                }
                while (!created && count < 10000);
                // After 10000 failed attempts in a row, the remaining drops are skipped and the
                // loop ends, so fewer than Amount drops may appear.
                if (count >= 10000)
                {
                    i = _amount;
                    break;
                }
                // Progress counts placed drops, not rows. With Amount 50 the value is 2 * (i + 1),
                // so every fifth drop reports 10, 20 and so on.
                progress = (int)((i + 1) * 100 / _amount);
                if ((progress % 5) == 0)
                    UpdateProgress(progress);
            }
            GCHelper.Collect(_copy);
        }

        /// <summary>
        /// Tests the (2 * size + 1)-pixel square centred on the point, where size is dropSize / 2;
        /// dropSize 21 gives a 21x21 square. Any cell already marked in _status rejects the drop.
        /// Cells outside the image reject it when _limitArea is set and are otherwise ignored, so
        /// with LimitArea off a drop may hang over the edge.
        /// </summary>
        private bool CanBeDropped(int centerX, int centerY, int dropSize)
        {
            int x, y;
            int size = dropSize/2;
            int w = _status.GetLength(0);
            int h = _status.GetLength(1);

            for (y = centerY - size; y <= centerY + size; y++)
            {
                if (y < 0 || y >= h)
                {
                    if (_limitArea) return false;
                    continue;                    
                }

                for (x = centerX - size; x <= centerX + size; x++)
                {
                    if (x < 0 || x >= w)
                    {
                        if (_limitArea) return false;
                        continue;
                    }

                    if (_status[x, y])
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the same square that CanBeDropped tests, clipped to the image. The smoothing pass
        /// in CreateRainDrop reaches a radius of 1.1 * size, so it can write a few pixels past this
        /// square along the axes.
        /// </summary>
        private void SetDropStatus(int centerX, int centerY, int dropSize)
        {
            int i, j;
            int size = dropSize / 2;
            int w = _status.GetLength(0);
            int h = _status.GetLength(1);
            for (j = centerY - size; j <= centerY + size; j++)
            {
                if (j < 0 || j >= h)
                    continue;

                for (i = centerX - size; i <= centerX + size; i++)
                {
                    if (i < 0 || i >= w)
                        continue;

                    _status[i, j] = true;
                }
            }
        }
        
        /// <summary>
        /// Returns false and changes nothing when the square is not free. Otherwise it runs two
        /// passes over the drop: the first fills _copy with refracted, shaded pixels read from
        /// _dst, and the second box-averages _copy and writes the result into _dst. Only then is
        /// the square marked in _status.
        /// </summary>
        private bool CreateRainDrop(int centerX, int centerY, int dropSize)
        {
            bool result = true;
            int i, j, x, y, zmax, c, r, g, b, ro, n, t, xt, yt;
            double dist, distNorm, angle, distCalc;
            double factor; 
            int copy;
            int red, green, blue;
            int size = dropSize/2;

            if (CanBeDropped(centerX, centerY, dropSize))
            {
                // factor is chosen so that the mapping below sends radius 0 to 0 and radius size
                // to exactly size, because exp(size / factor) equals _coefficient * size + 1.
                factor = size/Math.Log(_coefficient*size + 1);
                for (j = -size; j <= size; j++)
                {
                    for (i = -size; i <= size; i++)
                    {
                        dist = MathHelper.Distance(i, j);
                        angle = Math.Atan2(j, i);
                        if (dist > size)
                            continue;

                        distNorm = dist;
                        // Between those endpoints the exponential curve lies below the straight
                        // line, so inner pixels sample closer to the centre and the middle of the
                        // drop is magnified. Example: size 10 and coefficient 1 give factor 10 /
                        // ln 11 ≈ 4.17, so a pixel at radius 5 reads the source at e^(5 / 4.17) -
                        // 1 ≈ 2.3.
                        distCalc = (Math.Exp(dist/factor) - 1)/_coefficient;
                        x = (int) (centerX + distCalc*Math.Cos(angle));
                        y = (int) (centerY + distCalc*Math.Sin(angle));
                        xt = centerX + i;
                        yt = centerY + j;

                        // When either the source point or the target point falls outside the
                        // image, the pixel is skipped and that _copy entry keeps its previous
                        // value.
                        if (!PixelOps.IsPixelInside(_width, _height, x, y)
                            || !PixelOps.IsPixelInside(_width, _height, xt, yt))
                            continue;

                        c = PixelOps.GetPixelPosition(_width, _height, x, y);
                        t = PixelOps.GetPixelPosition(_width, _height, xt, yt);
                        // ro is a single offset added to all three channels. It is picked by the
                        // ring the pixel lies in (a fraction of size, tested from the outside in)
                        // and by its angle band in radians from Atan2. Because rows grow downward,
                        // positive angles lie below the centre. Negative values darken and
                        // positive ones brighten, and pixels inside 0.2 * size keep 0. Example:
                        // size 10, dist 9.5 and angle 1.0 fall in the outer ring and get -80.
                        ro = 0;
                        if (distNorm >= 0.9*size)
                        {
                            if ((angle >= 0) && (angle < 2.25))
                                ro = -80;
                            else if ((angle >= 2.25) && (angle < 2.5))
                                ro = -40;
                            else if ((angle >= -0.25) && (angle < 0))
                                ro = -40;
                        }
                        else if (distNorm >= 0.8*size)
                        {
                            if ((angle >= 0.75) && (angle < 1.5))
                                ro = -40;
                            else if ((angle >= -0.1) && (angle < 0.75))
                                ro = -30;
                            else if ((angle >= 1.5) && (angle < 2.35))
                                ro = -30;
                        }
                        else if (distNorm >= 0.7*size)
                        {
                            if ((angle >= 0.1) && (angle < 2))
                                ro = -20;
                            else if ((angle >= -2.5) && (angle < -1.9))
                                ro = 60;
                        }
                        else if (distNorm >= 0.6*size)
                        {
                            if ((angle >= 0.5) && (angle < 1.75))
                                ro = -20;
                            else if ((angle >= 0) && (angle < 0.25))
                                ro = 20;
                            else if ((angle >= 2) && (angle < 2.25))
                                ro = 20;
                        }
                        else if (distNorm >= 0.5*size)
                        {
                            if ((angle >= 0.25) && (angle < 0.5))
                                ro = 30;
                            else if ((angle >= 1.75) && (angle < 2))
                                ro = 30;
                        }
                        else if (distNorm >= 0.4*size)
                        {
                            if ((angle >= 0.5) && (angle < 1.75))
                                ro = 40;
                        }
                        else if (distNorm >= 0.3 * size)
                        {
                            if ((angle >= 0) && (angle < 2.25))
                                ro = 30;
                        }
                        else if (distNorm >= 0.2 * size)
                        {
                            if ((angle >= 0.5) && (angle < 1.75))
                                ro = 20;
                        }

                        // This pass reads from _dst and writes to _copy, so it never reads a pixel
                        // it has itself changed.
                        copy = _dst[c];

                        red = (byte) (copy >> 16);
                        green = (byte) (copy >> 8);
                        blue = (byte) (copy);
                        red = MathHelper.ClampToByte(red + ro);
                        green = MathHelper.ClampToByte(green + ro);
                        blue = MathHelper.ClampToByte(blue + ro);
                        _copy[t] = unchecked((int)0xFF000000) | (red << 16) | (green << 8) | (blue);
                    }
                }

                // zmax is the averaging half-width. dropSize 50 gives 3, so each output pixel is
                // the mean of a 7x7 block, clipped to the image.
                zmax = dropSize/25 + 1;
                for (j = -size - zmax; j <= size + zmax; j++)
                {
                    for (i = -size - zmax; i <= size + zmax; i++)
                    {
                        dist = MathHelper.Distance(i, j);
                        // The averaged area reaches 10% past the drop's radius, so the rim is
                        // smoothed together with the pixels just around it.
                        if (dist > size*1.1)
                            continue;

                        r = g = b = n = 0;

                        for (y = -zmax; y <= zmax; y++)
                        {
                            for (x = -zmax; x <= zmax; x++)
                            {
                                xt = centerX + i + x;
                                yt = centerY + j + y;
                                if (!PixelOps.IsPixelInside(_width, _height, xt, yt))
                                    continue;

                                t = PixelOps.GetPixelPosition(_width, _height, xt, yt);
                                copy = _copy[t];
                                r += (byte) (copy >> 16);
                                g += (byte) (copy >> 8);
                                b += (byte) copy;
                                n += 1;
                            }
                        }

                        xt = centerX + i;
                        yt = centerY + j;
                        // This check comes before the division, and the block always contains its
                        // own centre, so n is at least 1 whenever r / n runs.
                        if (!PixelOps.IsPixelInside(_width, _height, xt, yt))
                            continue;

                        t = PixelOps.GetPixelPosition(_width, _height, xt, yt);
                        red = MathHelper.ClampToByte(r/n);
                        green = MathHelper.ClampToByte(g/n);
                        blue = MathHelper.ClampToByte(b/n);
                        // Smoothed results go to _dst; _copy keeps what the first pass wrote.
                        _dst[t] = unchecked((int)0xFF000000) | (red << 16) | (green << 8) | (blue);
                    }
                }
                SetDropStatus(centerX, centerY, dropSize);
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
