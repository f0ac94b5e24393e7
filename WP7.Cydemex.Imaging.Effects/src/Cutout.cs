using System;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Smooths with a median filter, then snaps each pixel to a small palette sampled from the
    /// image. The palette is kept in three groups, by whichever channel is strictly largest.
    /// </summary>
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

        public int Levels
        {
            get { return _levelsProperty; }
            set { _levelsProperty = LevelsConfiguration.FixValue(value); }
        }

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
            WriteableBitmap a = Source;
            int[] _pixels = a.Pixels;
            int _width = a.PixelWidth;
            int _height = a.PixelHeight;
            int _progress = 0;

            //median filter does cutout of all pixels
            Median m = new Median(this, a, 0, 60);
            m.Amount = Details;
            m.Apply();

            //we need pixels to be adjusted by current palette
            int x = 0;

            // Each group holds up to range - 1 colours. The match tolerance is step, which is 255
            // / Levels rounded. For example, Levels 4 gives range 8 and step 64, and Levels 2
            // gives range 4 and step 128.
            int range = (Levels * 2);
            int step = MathHelper.Round(255.0 / (range / 2));

            byte[] _smallestR = new byte[range];
            byte[] _smallestG = new byte[range];
            byte[] _smallestB = new byte[range];

            byte[] _mediumR = new byte[range];
            byte[] _mediumG = new byte[range];
            byte[] _mediumB = new byte[range];


            byte[] _hugestR = new byte[range];
            byte[] _hugestG = new byte[range];
            byte[] _hugestB = new byte[range];

            int[] _totalSmallest = new int[range];
            int[] _totalMedium = new int[range];
            int[] _totalHuge = new int[range];

            //finding colors
            int _ss = 0;
            int _mm = 0;
            int _hh = 0;

            //we sample a grid of about 25 by 25 pixels to get colours
            int stepY = Math.Max(1, _height / 25);
            int stepX = Math.Max(1, _width / 25);
            for (int y = 0; y < _height; y += stepY)
            {
                for (int i = 0; i < _width; i += stepX)
                {
                    x = PixelOps.GetPixelPosition(_width, _height, i, y);

                    //get pixel componentes
                    int pixel = _pixels[x];

                    //separate pixel components
                    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;


                    //find biggest
                    if (r > g && r > b)
                    {
                        if (_ss == 0)
                        {
                            _smallestR[_ss] = r;
                            _smallestG[_ss] = g;
                            _smallestB[_ss] = b;
                            _totalSmallest[_ss]++;
                            _ss++;

                        }
                        else
                        {
                            bool _inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < _ss; ci++)
                            {
                                // Matches when all three channels lie within step of the stored
                                // colour, bounds included.
                                if (IsInsideColorRange(_smallestR[ci], _smallestG[ci], _smallestB[ci], r, g, b, step))
                                {
                                    _totalSmallest[_ss]++;
                                    _inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!_inserted && _ss < range - 1)
                            {
                                _smallestR[_ss] = r;
                                _smallestG[_ss] = g;
                                _smallestB[_ss] = b;
                                _totalSmallest[_ss]++;
                                _ss++;
                            }
                        }
                    }
                    else if (g > r && g > b)
                    {
                        if (_mm == 0)
                        {
                            _mediumR[_mm] = r;
                            _mediumG[_mm] = g;
                            _mediumB[_mm] = b;
                            _totalMedium[_mm]++;
                            _mm++;

                        }
                        else
                        {
                            bool _inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < _mm; ci++)
                            {
                                if (IsInsideColorRange(_mediumR[ci], _mediumG[ci], _mediumB[ci], r, g, b, step))
                                {
                                    _totalMedium[_mm]++;
                                    _inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!_inserted && _mm < range - 1)
                            {
                                _mediumR[_mm] = r;
                                _mediumG[_mm] = g;
                                _mediumB[_mm] = b;
                                _totalMedium[_mm]++;
                                _mm++;
                            }
                        }

                    }
                    else if (b > r && b > g)
                    {
                        if (_hh == 0)
                        {
                            _hugestR[_hh] = r;
                            _hugestG[_hh] = g;
                            _hugestB[_hh] = b;
                            _totalHuge[_hh]++;
                            _hh++;

                        }
                        else
                        {
                            bool _inserted = false;

                            //check if the color is found on the database
                            for (int ci = 0; ci < _hh; ci++)
                            {
                                if (IsInsideColorRange(_hugestR[ci], _hugestG[ci], _hugestB[ci], r, g, b, step))
                                {
                                    _totalHuge[_hh]++;
                                    _inserted = true;
                                    break;
                                }
                            }

                            //if not found, insert the color that is a 
                            //new sampling in a new position in the database
                            if (!_inserted && _hh < range - 1)
                            {
                                _hugestR[_hh] = r;
                                _hugestG[_hh] = g;
                                _hugestB[_hh] = b;
                                _totalHuge[_hh]++;
                                _hh++;
                            }
                        }
                    }

                }
            }

            //apply palettes
            x = 0;
            for (int y = 0; y < _height && !Cancelled; y++)
            {
                for (int i = 0; i < _width; i++)
                {
                    //get pixel componentes
                    int _p = _pixels[x];
                    byte r = (byte)(_p >> 16);
                    byte g = (byte)(_p >> 8);
                    byte b = (byte)_p;

                    // The first palette entry within step wins. A pixel that matches no entry
                    // keeps its filtered colour.
                    if (r > g && r > b)
                    {
                        for (int j = 0; j < _ss; j++)
                        {
                            if (IsInsideColorRange(_smallestR[j], _smallestG[j], _smallestB[j], r, g, b, step))
                            {
                                r = _smallestR[j];
                                g = _smallestG[j];
                                b = _smallestB[j];
                                break;
                            }
                        }
                    }
                    else if (g > r && g > b)
                    {
                        for (int j = 0; j < _mm; j++)
                        {
                            if (IsInsideColorRange(_mediumR[j], _mediumG[j], _mediumB[j], r, g, b, step))
                            {
                                r = _mediumR[j];
                                g = _mediumG[j];
                                b = _mediumB[j];
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < _hh; j++)
                        {
                            if (IsInsideColorRange(_hugestR[j], _hugestG[j], _hugestB[j], r, g, b, step))
                            {
                                r = _hugestR[j];
                                g = _hugestG[j];
                                b = _hugestB[j];
                                break;
                            }
                        }
                    }

                    //write result back
                    _pixels[x] = unchecked((int)0xFF000000 | (r << 16) | (g << 8) | b);
                    x++;
                }

                // Rows map onto progress 30..100.
                _progress = (int)((y + 1) * 70.0 / _height + 30);
                if (_progress % 5 == 0) UpdateProgress(_progress);
            }
        }

        /// <summary>
        /// The threshold is an int, so the subtraction and addition happen in int. Bounds below 0
        /// or above 255 do not wrap, and they simply widen the match.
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
