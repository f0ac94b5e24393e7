/*
 * Paints a lens flare over Source: glows centered on a chosen source point, plus reflection discs
 * and rings placed along the line from that point through the image center. Initialize must run
 * before Execute, because it fills the shared per-run fields: radii scaled by image width, layer
 * colors, the source position in pixels and the reflection table. That table is shorter when
 * PreviewScale is below 1. Execute then brightens each pixel, read from a copy of the original, by
 * every layer in turn. Each layer goes through FixPixel with a weight from its falloff curve.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Efekty świetlny "Lens Flare" z Adobe Photoshopa.
    /// </summary>
    [EffectCategory(EffectCategory.Artistic)]
    public class LensFlare : BaseEffect
    {
        /// <summary>
        /// Konfigurację właściwości <see cref="Center"/>.
        /// </summary>
        public static PointPropertyConfiguration CenterConfiguration
        {
            get
            {
                // Initialize adds 0.5 to each coordinate before scaling by the image size. So the
                // default -0.35 puts the source at 15% of width and height, and -1 or 1 put it
                // half an image beyond an edge.
                return new PointPropertyConfiguration(
                    new Point(-0.35, -0.35),
                    new Point(-1, -1),
                    new Point(1, 1));
            }
        }

        /// <summary>
        /// Będące podstawą właściwości.
        /// </summary>
        private Point _centerProperty = CenterConfiguration.DefaultValue;

        /// <summary>
        /// Whraca lub ustawia punkt źródłowy efektu.
        /// </summary>
        /// <remarks>
        /// Punkty przyjmują wartości od -1 do 1.
        /// </remarks>
        public Point Center
        {
            get { return _centerProperty; }
            set { _centerProperty = CenterConfiguration.FixValue(value); }
        }

        /// <summary>
        /// Source point in pixels, computed in Initialize and read for every pixel in Execute; it
        /// may lie outside the image.
        /// </summary>
        private int _centerX;
        private int _centerY;

        /// <summary>
        /// Tworzy now instację.
        /// </summary>
        public LensFlare()
        {
        }

        /// <summary>
        /// Tworzy now instację.
        /// </summary>
        public LensFlare(WriteableBitmap bitmap)
            : base(bitmap)
        {
        }

        internal LensFlare(
            BaseEffect master, WriteableBitmap bitmap,
            int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        /// <summary>
        /// Fills every field Execute reads. Radii and reflection positions depend on SourceWidth,
        /// SourceHeight and Center at the time it runs, so a later change to Center does not move
        /// the flare until it runs again.
        /// </summary>
        protected override void Initialize()
        {
            // Reflection sizes are scaled by width only, like the glow radii, so image height
            // never changes any radius.
            double matt = SourceWidth;

            // Radii as fractions of width; for width 640 they are 24, 50, 115, 215 and 54 pixels.
            _sizeColor = SourceWidth * 0.0375;
            _sizeGlow = SourceWidth * 0.078125;
            _sizeInner = SourceWidth * 0.1796875;
            _sizeOuter = SourceWidth * 0.3359375;
            _sizeHalo = SourceWidth * 0.084375;

            // Channel values are fractions 0..1, used in FixPixel as per-channel multipliers of
            // how far a pixel moves toward 255.
            _color = new DoubleRgb
            {

                R = 239 / 255d,
                G = 239 / 255d,
                B = 239 / 255d
            };

            _glow = new DoubleRgb
            {

                R = 245 / 255d,
                G = 245 / 255d,
                B = 245 / 255d
            };

            _inner = new DoubleRgb
            {
                R = 255 / 255d,
                G = 38 / 255d,
                B = 43 / 255d
            };

            _outer = new DoubleRgb
            {
                R = 69 / 255d,
                G = 59 / 255d,
                B = 64 / 255d
            };

            _halo = new DoubleRgb
            {
                R = 80 / 255d,
                G = 15 / 255d,
                B = 4 / 255d
            };

            // Maps -1..1 to -0.5..1.5 of the size; width 640 and X -0.35 give 0.15 * 640 = 96.
            _centerX = (int)((Center.X + 0.5) * SourceWidth);
            _centerY = (int)((Center.Y + 0.5) * SourceHeight);

            InitializeReflections(_centerX, _centerY, SourceWidth, SourceHeight, matt);
        }

        /// <summary>
        /// Builds the reflection table. Each reflection sits at k * (xh, yh) + (wh, hh) for its own
        /// factor k. Here k = 0 is the image center, k = -1 the source point and k = 1 the source
        /// mirrored through the center. Values past -1 lie beyond the source.
        /// </summary>
        private void InitializeReflections(int centerX, int centerY, int width, int height, double matt)
        {
            double wh = width / 2d;
            double hh = height / 2d;
            // Vector from the source point to the image center; with width 640 and centerX 96, xh
            // is 224.
            double xh = wh - centerX;
            double yh = hh - centerY;

            // When PreviewScale is below 1 only three reflections are built, which cuts the
            // per-pixel work in Execute.
            if (PreviewScale >= 1)
            {
                _numReflections = 19;
                _reflections = new Reflect[_numReflections];
                // With xh 224 and wh 320 this first reflection lands at (int)(0.6699 * 224 + 320)
                // = 470 on the x axis.
                _reflections[0] = new Reflect
                {
                    Type = 1,
                    Size = matt * 0.027,
                    X = (int)(0.6699 * xh + wh),
                    Y = (int)(0.6699 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 0,
                        G = 14 / 255d,
                        B = 113 / 255d
                    }
                };
                _reflections[1] = new Reflect
                {
                    Type = 1,
                    Size = matt * 0.01,
                    X = (int)(0.2692 * xh + wh),
                    Y = (int)(0.2692 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 90 / 255d,
                        G = 181 / 255d,
                        B = 142 / 255d
                    }
                };
                _reflections[2] = new Reflect
                {
                    Type = 1,
                    Size = matt * 0.005,
                    X = (int)(-0.0112 * xh + wh),
                    Y = (int)(-0.0112 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 56 / 255d,
                        G = 140 / 255d,
                        B = 106 / 255d
                    }
                };
                // Type selects the falloff used in Execute. 1 is a squared disc, 2 a flat disc
                // with a soft rim, 3 a disc that is darkest at its middle, and 4 a thin ring.
                _reflections[3] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.031,
                    X = (int)(0.649 * xh + wh),
                    Y = (int)(0.649 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 9 / 255d,
                        G = 29 / 255d,
                        B = 19 / 255d
                    }
                };
                _reflections[4] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.015,
                    X = (int)(0.4696 * xh + wh),
                    Y = (int)(0.4696 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 24 / 255d,
                        G = 14 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[5] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.037,
                    X = (int)(0.4087 * xh + wh),
                    Y = (int)(0.4087 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 24 / 255d,
                        G = 14 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[6] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.022,
                    X = (int)(-0.2003 * xh + wh),
                    Y = (int)(-0.2003 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 42 / 255d,
                        G = 19 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[7] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.025,
                    X = (int)(-0.4103 * xh + wh),
                    Y = (int)(-0.4103 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 17 / 255d,
                        G = 9 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[8] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.058,
                    X = (int)(-0.4503 * xh + wh),
                    Y = (int)(-0.4503 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 10 / 255d,
                        G = 4 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[9] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.017,
                    X = (int)(-0.5112 * xh + wh),
                    Y = (int)(-0.5112 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 5 / 255d,
                        G = 5 / 255d,
                        B = 14 / 255d
                    }
                };
                // Entries 10 and 11 share one position with different sizes, giving two concentric
                // discs.
                _reflections[10] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.2,
                    X = (int)(-1.496 * xh + wh),
                    Y = (int)(-1.496 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 9 / 255d,
                        G = 4 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[11] = new Reflect
                {
                    Type = 2,
                    Size = matt * 0.5,
                    X = (int)(-1.496 * xh + wh),
                    Y = (int)(-1.496 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 9 / 255d,
                        G = 4 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[12] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.075,
                    X = (int)(0.4487 * xh + wh),
                    Y = (int)(0.4487 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 34 / 255d,
                        G = 19 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[13] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.1,
                    X = (int)(1 * xh + wh),
                    Y = (int)(1 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 14 / 255d,
                        G = 26 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[14] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.039,
                    X = (int)(-1.301 * xh + wh),
                    Y = (int)(-1.301 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 10 / 255d,
                        G = 25 / 255d,
                        B = 13 / 255d
                    }
                };
                // Entries 15 to 17 are three rings at the same point with nearly equal radii, so
                // their rings lie close together.
                _reflections[15] = new Reflect
                {
                    Type = 4,
                    Size = matt * 0.19,
                    X = (int)(1.309 * xh + wh),
                    Y = (int)(1.309 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 9 / 255d,
                        G = 0 / 255d,
                        B = 17 / 255d
                    }
                };
                _reflections[16] = new Reflect
                {
                    Type = 4,
                    Size = matt * 0.195,
                    X = (int)(1.309 * xh + wh),
                    Y = (int)(1.309 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 9 / 255d,
                        G = 16 / 255d,
                        B = 5 / 255d
                    }
                };
                _reflections[17] = new Reflect
                {
                    Type = 4,
                    Size = matt * 0.2,
                    X = (int)(1.309 * xh + wh),
                    Y = (int)(1.309 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 17 / 255d,
                        G = 4 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[18] = new Reflect
                {
                    Type = 4,
                    Size = matt * 0.038,
                    X = (int)(-1.301 * xh + wh),
                    Y = (int)(-1.301 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 17 / 255d,
                        G = 4 / 255d,
                        B = 0 / 255d
                    }
                };
            }
            else
            {
                // The preview table repeats entries 12 to 14 of the full table exactly.
                _numReflections = 3;
                _reflections = new Reflect[_numReflections];
                _reflections[0] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.075,
                    X = (int)(0.4487 * xh + wh),
                    Y = (int)(0.4487 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 34 / 255d,
                        G = 19 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[1] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.1,
                    X = (int)(1 * xh + wh),
                    Y = (int)(1 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 14 / 255d,
                        G = 26 / 255d,
                        B = 0 / 255d
                    }
                };
                _reflections[2] = new Reflect
                {
                    Type = 3,
                    Size = matt * 0.039,
                    X = (int)(-1.301 * xh + wh),
                    Y = (int)(-1.301 * yh + hh),
                    Color = new DoubleRgb
                    {
                        R = 10 / 255d,
                        G = 25 / 255d,
                        B = 13 / 255d
                    }
                };
            }
        }

        protected override void Execute()
        {
            var bitmap = Source;

            int[] pixels = bitmap.Pixels;
            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            int progress = 0;

            // Every pixel is read from this copy of the original and written to pixels.
            int[] copy = (int[])pixels.Clone();
            int index = 0;

            // Cancelled is checked once per row; a cancel leaves later rows without the flare.
            for (int y = 0; y < height && !Cancelled; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int color = copy[index];
                    byte r = (byte)(color >> 16);
                    byte g = (byte)(color >> 8);
                    byte b = (byte)color;

                    // Distance to the source point, shared by the five centered layers below.
                    double hyp = MathHelper.Distance(x - _centerX, y - _centerY);

                    // The layers run in a fixed order, and each one starts from the channels the
                    // previous one left. So every layer brightens further a pixel already lit by
                    // the ones before.
                    MakeColor(ref r, ref g, ref b, hyp);
                    MakeGlow(ref r, ref g, ref b, hyp);
                    MakeInner(ref r, ref g, ref b, hyp);
                    MakeOuter(ref r, ref g, ref b, hyp);
                    MakeHalo(ref r, ref g, ref b, hyp);

                    for (int i = 0; i < _numReflections; ++i)
                    {
                        Reflect reflect = _reflections[i];
                        // Any type other than 1, 2 or 3 is drawn as type 4.
                        switch (reflect.Type)
                        {
                            case 1:
                                MakeType1(ref r, ref g, ref b, ref reflect, x, y);
                                break;
                            case 2:
                                MakeType2(ref r, ref g, ref b, ref reflect, x, y);
                                break;
                            case 3:
                                MakeType3(ref r, ref g, ref b, ref reflect, x, y);
                                break;
                            default:
                                MakeType4(ref r, ref g, ref b, ref reflect, x, y);
                                break;
                        }
                    }

                    // Alpha is forced to 0xFF, so transparency in Source is lost.
                    pixels[index] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    ++index;
                }

                // Percent of rows done, reported only on multiples of 5, so some rows report
                // nothing and a multiple may repeat.
                progress = (int)((y + 1) * 100d / height);
                if (progress % 5 == 0)
                {
                    UpdateProgress(progress);
                }
            }

            GCHelper.Collect(copy);
        }

        /// <summary>
        /// Weight falls from 1 at the source to 0 at _sizeColor and is squared for a faster fade.
        /// With radius 24, a pixel 12 away gets 0.5 squared = 0.25. MakeGlow and MakeInner use the
        /// same curve with their own radius and color.
        /// </summary>
        private void MakeColor(ref byte r, ref byte g, ref byte b, double hyp)
        {
            double curSize = (_sizeColor - hyp) / _sizeColor;
            if (curSize > 0)
            {
                curSize *= curSize;
                FixPixel(ref r, ref g, ref b, curSize, ref _color);
            }
        }

        private void MakeGlow(ref byte r, ref byte g, ref byte b, double hyp)
        {
            double curSize = (_sizeGlow - hyp) / _sizeGlow;
            if (curSize > 0)
            {
                curSize *= curSize;
                FixPixel(ref r, ref g, ref b, curSize, ref _glow);
            }
        }

        private void MakeInner(ref byte r, ref byte g, ref byte b, double hyp)
        {
            double curSize = (_sizeInner - hyp) / _sizeInner;
            if (curSize > 0)
            {
                curSize *= curSize;
                FixPixel(ref r, ref g, ref b, curSize, ref _inner);
            }
        }

        private void MakeOuter(ref byte r, ref byte g, ref byte b, double hyp)
        {
            // Unlike the glow layers the weight is not squared, so this widest disc fades
            // linearly; radius 215 at distance 107.5 gives 0.5.
            double curSize = (_sizeOuter - hyp) / _sizeOuter;
            if (curSize > 0)
            {
                FixPixel(ref r, ref g, ref b, curSize, ref _outer);
            }
        }

        private void MakeHalo(ref byte r, ref byte g, ref byte b, double hyp)
        {
            // Ring at distance _sizeHalo whose half-width is 7% of that radius. With radius 54 the
            // half-width is 3.78, so a pixel 52 away gets 2 / 3.78 ≈ 0.53 and weight 1 - 0.53 =
            // 0.47. Pixels 3.78 or more off the ring are untouched.
            double curSize = Math.Abs((hyp - _sizeHalo) / (_sizeHalo * 0.07));
            if (curSize < 1)
            {
                FixPixel(ref r, ref g, ref b, 1 - curSize, ref _halo);
            }
        }

        private void MakeType1(ref byte r, ref byte g, ref byte b, ref Reflect reflect, int x, int y)
        {
            // Same squared disc as MakeColor, but measured from the reflection's own position and
            // size.
            double hyp = MathHelper.Distance(reflect.X - x, reflect.Y - y);
            double curSize = (reflect.Size - hyp) / reflect.Size;

            if (curSize > 0)
            {
                curSize *= curSize;
                FixPixel(ref r, ref g, ref b, curSize, ref reflect.Color);
            }
        }

        private void MakeType2(ref byte r, ref byte g, ref byte b, ref Reflect reflect, int x, int y)
        {
            double hyp = MathHelper.Distance(reflect.X - x, reflect.Y - y);
            // Dividing by 15% of the size and capping at 1 gives full weight inside 85% of the
            // radius and a linear rim. With size 10, distance 9.25 gives 0.75 / 1.5 = 0.5.
            double curSize = (reflect.Size - hyp) / (reflect.Size * 0.15);

            if (curSize > 0)
            {
                if (curSize > 1)
                    curSize = 1;
                FixPixel(ref r, ref g, ref b, curSize, ref reflect.Color);
            }
        }

        private void MakeType3(ref byte r, ref byte g, ref byte b, ref Reflect reflect, int x, int y)
        {
            double hyp = MathHelper.Distance(reflect.X - x, reflect.Y - y);
            double curSize = (reflect.Size - hyp) / (reflect.Size * 0.12);

            if (curSize > 0)
            {
                // The outer 12% of the radius is a linear rim rising inward from 0 to 1. Inside
                // the rim the weight becomes 1 - curSize * 0.12, which drops toward the middle:
                // just inside the rim it is about 0.88, and at the center curSize is 1 / 0.12, so
                // the weight is 0.
                if (curSize > 1)
                    curSize = 1 - (curSize * 0.12);
                FixPixel(ref r, ref g, ref b, curSize, ref reflect.Color);
            }
        }

        private void MakeType4(ref byte r, ref byte g, ref byte b, ref Reflect reflect, int x, int y)
        {
            double hyp = MathHelper.Distance(reflect.X - x, reflect.Y - y);
            // Thin ring at distance Size with a half-width of 4% of Size; the weight peaks at 1
            // exactly on the ring.
            double curSize = Math.Abs((hyp - reflect.Size) / (reflect.Size * 0.04));
            if (curSize < 1)
            {
                FixPixel(ref r, ref g, ref b, 1 - curSize, ref reflect.Color);
            }
        }

        private void FixPixel(ref byte r, ref byte g, ref byte b, double procent, ref DoubleRgb rgb)
        {
            // Moves each channel toward 255 by procent times the layer's channel value. With r
            // 100, procent 0.5 and R 239/255 ≈ 0.937, the step is (byte)(155 * 0.5 * 0.937) = 72,
            // so r becomes 172. While procent and the color stay within 0..1 the result cannot
            // pass 255.
            r = (byte)(r + (byte)((255 - r) * procent * rgb.R));
            g = (byte)(g + (byte)((255 - g) * procent * rgb.G));
            b = (byte)(b + (byte)((255 - b) * procent * rgb.B));
        }

        #region Dane tymczasowe

        private double _sizeColor;
        private double _sizeGlow;
        private double _sizeInner;
        private double _sizeOuter;
        private double _sizeHalo;
        /// <summary>
        /// Equal to _reflections.Length; both are set together in InitializeReflections.
        /// </summary>
        private int _numReflections;
        private Reflect[] _reflections;
        private DoubleRgb _color;
        private DoubleRgb _glow;
        private DoubleRgb _inner;
        private DoubleRgb _outer;
        private DoubleRgb _halo;

        /// <summary>
        /// One reflection: position in pixels, radius, color fractions and the Type number that
        /// picks its falloff in Execute.
        /// </summary>
        private struct Reflect
        {
            public DoubleRgb Color;
            public double Size;
            public int X;
            public int Y;
            public int Type;
        }

        /// <summary>
        /// Channel values as fractions 0..1, not bytes.
        /// </summary>
        private struct DoubleRgb
        {
            public double R;
            public double G;
            public double B;
        }

        #endregion
    }
}
