/*
 * Recolours a WriteableBitmap in place with one of three fixed colour looks, chosen by Mode.
 * Execute switches on Mode to a builder method that fills a Lut by calling ApplyLut on it with a
 * series of curve tables from Lut.CreateFromRgbCurves. The builder then hands the Lut and a
 * saturation amount to ProcessWithPsychoLut. That method walks Source.Pixels once, maps each
 * channel through the Lut's R, G and B arrays, optionally mixes the channels through a saturation
 * colour matrix, and writes back an opaque pixel. Progress goes to the base class per row, and
 * Cancelled is checked before each row.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// The psycho effect turns images into LSD-like pictures.
    /// </summary>
    [EffectCategory(EffectCategory.Art, true, true)]
    public class Psycho : BaseEffect
    {
        #region EnumPropertyConfiguration Static Properties

        /// <summary>
        /// Gets the configuration of the Mode property.
        /// </summary>
        public static EnumPropertyConfiguration<PsychoMode> ModeConfiguration
        {
            // A new configuration object is built on every read, with Berserk as the default. The
            // field initializer and every Mode assignment each read it, so each pays for one
            // construction.
            get { return new EnumPropertyConfiguration<PsychoMode>(PsychoMode.Berserk); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts at the configuration default, Berserk, so an effect run without setting Mode uses
        /// the Berserk curves.
        /// </summary>
        private PsychoMode _modeProperty = ModeConfiguration.DefaultValue;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Psycho"/> class.
        /// </summary>
        public Psycho()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Psycho"/> class.
        /// </summary>
        /// <param name="bitmap">The source bitmap.</param>
        public Psycho(System.Windows.Media.Imaging.WriteableBitmap bitmap) : base(bitmap)
        {
        }

        /// <summary>
        /// Passes the parent effect and progress range straight to the base constructor; this class
        /// keeps no state of its own for them.
        /// </summary>
        internal Psycho(BaseEffect master, System.Windows.Media.Imaging.WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public PsychoMode Mode
        {
            get { return _modeProperty; }
            // Every assignment goes through FixValue, so the stored mode is what FixValue returns
            // for value, not value itself.
            set { _modeProperty = ModeConfiguration.FixValue(value); }
        }

        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
        }

        /// <summary>
        /// Executes the instance.
        /// </summary>
        protected override void Execute()
        {
            // Each case builds its own Lut and saturation amount and then runs the shared pixel
            // loop. Schizo passes 0, which skips the colour matrix step.
            switch (Mode)
            {
                case PsychoMode.Berserk:
                    ProcessPsychoBerserk();
                    break;
                case PsychoMode.Schizo:
                    ProcessPsychoSchizo();
                    break;
                case PsychoMode.Dippy:
                    ProcessPsychoDippy();
                    break;
                // Reached only for a PsychoMode value outside the three named members, for example
                // one cast from the integer 3, if FixValue lets it through.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Applies lut to every pixel of Source in place, then applies a saturation matrix when
        /// saturation is not zero. saturation is an offset from 100: the matrix factor is
        /// (saturation + 100) / 100, so -68 gives 0.32, -59 gives 0.41 and 0 gives 1. Output alpha
        /// is always 255, whatever the input alpha was.
        /// </summary>
        private void ProcessWithPsychoLut(Lut lut, double saturation)
        {
            System.Windows.Media.Imaging.WriteableBitmap source = Source;
            // The loop edits this array directly, so results land in Source with no separate
            // output buffer. A cancelled run leaves the rows already done recoloured and the rest
            // untouched.
            int[] pixels = source.Pixels;
            int w = source.PixelWidth;
            int h = source.PixelHeight;

            // Each table is indexed by a channel byte, so it needs at least 256 entries to cover
            // every value from 0 to 255.
            byte[] lutR = lut.R;
            byte[] lutG = lut.G;
            byte[] lutB = lut.B;

            var colorMatrix = new ColorMatrix();
            // Only the 3x3 colour part of the matrix is read below; the computed factor, such as
            // 0.32 for Berserk, is passed to SetSaturation with Append order.
            colorMatrix.SetSaturation((saturation + 100) / 100.0, ColorMatrix.Order.Append);

            // Coefficients are copied to locals once so the inner loop makes no indexer calls.
            // They are used as [input channel, output channel]: column 0 holds the weights of r, g
            // and b in the new red, column 1 those in the new green, and column 2 those in the new
            // blue.
            double var00 = colorMatrix[0, 0];
            double var10 = colorMatrix[1, 0];
            double var20 = colorMatrix[2, 0];
            double var01 = colorMatrix[0, 1];
            double var11 = colorMatrix[1, 1];
            double var21 = colorMatrix[2, 1];
            double var02 = colorMatrix[0, 2];
            double var12 = colorMatrix[1, 2];
            double var22 = colorMatrix[2, 2];
                
            int progress = 0;
            int index = 0;

            // Cancelled is checked only between rows, so a cancel request takes effect after the
            // current row finishes.
            for (int y = 0; y < h && !Cancelled; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // index walks the flat pixel array straight across row ends. The loop
                    // therefore relies on Pixels holding exactly w * h entries in row order with
                    // no padding.
                    int argb = pixels[index];

                    // Casting to byte keeps the low 8 bits, so each shift isolates one channel.
                    // For 0xFF336699, r is 0x33, g is 0x66 and b is 0x99, and the alpha byte is
                    // never read.
                    byte r = (byte)(argb >> 16);
                    byte g = (byte)(argb >>  8);
                    byte b = (byte)(argb      );

                    // Each channel goes through its own table, so at this step a channel's new
                    // value depends only on its own old value, not on the other two.
                    r = lutR[r];
                    g = lutG[g];
                    b = lutB[b];

                    // Skipped when saturation is 0, as in Schizo, so that mode's output is the Lut
                    // result alone.
                    if (saturation != 0)
                    {
                        // ClampToByte turns each double sum back into a byte. Green and blue take
                        // the pixel's own red and green, not those just written.
                        byte r0 = r, g0 = g;
                        r = MathHelper.ClampToByte(r * var00 + g * var10 + b * var20);
                        g = MathHelper.ClampToByte(r0 * var01 + g * var11 + b * var21);
                        b = MathHelper.ClampToByte(r0 * var02 + g0 * var12 + b * var22);
                    }

                    // Rebuilds the pixel with alpha forced to 0xff. r, g and b are bytes, so each
                    // shifted value stays inside its own 8-bit slot.
                    pixels[index] = unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;

                    index++;
                }

                // Percent of rows done, truncated: with h = 300, row y = 14 gives 15 * 100 / 300 =
                // 5. It is reported only on multiples of 5, 0 included, so for h = 1000 rows y = 0
                // to 8 all report 0, and rows y = 49 and y = 50 both report 5. For h = 3 only 100
                // is reported, after the last row.
                progress = (int)((y + 1) * 100.0 / h);
                if (progress % 5 == 0)
                {
                    UpdateProgress(progress);
                }
            }
        }

        /// <summary>
        /// Builds the Berserk table from fifteen ApplyLut calls on one Lut, then runs the pixel
        /// pass with saturation -68. Several groups of calls appear twice in the sequence, so those
        /// same curves are applied more than once.
        /// </summary>
        private void ProcessPsychoBerserk()
        {
            var lut = new Lut();
            // CreateFromRgbCurves is called with a single point list here and with three lists in
            // other calls. Every point value in these lists lies in 0..255, but some lists do not
            // start at 0 or end at 255.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(21, 20),
                    new Point(131, 136),
                    new Point(255, 212)
                })));

            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(76, 47),
                    new Point(205, 227),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(134, 126),
                    new Point(200, 211),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(6, 57),
                    new Point(143, 140),
                    new Point(255, 212),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(241, 255)
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(68, 97),
                    new Point(140, 118),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(59, 26),
                    new Point(150, 148),
                    new Point(255, 205),
                })));

            // This call and the three after it repeat the first four calls of this method exactly.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(21, 20),
                    new Point(131, 136),
                    new Point(255, 212)
                })));

            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(76, 47),
                    new Point(205, 227),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(134, 126),
                    new Point(200, 211),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(6, 57),
                    new Point(143, 140),
                    new Point(255, 212),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(241, 255)
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(68, 97),
                    new Point(140, 118),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(59, 26),
                    new Point(150, 148),
                    new Point(255, 205),
                })));

            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(43, 3),
                    new Point(112, 94),
                    new Point(255, 226),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(134, 121),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 45),
                    new Point(130, 121),
                    new Point(240, 167),
                })));
            // This call and the next are repeated unchanged straight after themselves.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(20, 0),
                    new Point(114, 152),
                    new Point(255, 255)
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(11, 32),
                    new Point(133, 111),
                    new Point(255, 167),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(126, 127),
                    new Point(255, 211),
                }),
                new List<Point>(new[]
                {
                    new Point(24, 39),
                    new Point(136, 121),
                    new Point(212, 231),
                })));
            // Repeats the single-list call two calls back.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(20, 0),
                    new Point(114, 152),
                    new Point(255, 255)
                })));
            // Repeats the three-list call two calls back.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(11, 32),
                    new Point(133, 111),
                    new Point(255, 167),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(126, 127),
                    new Point(255, 211),
                }),
                new List<Point>(new[]
                {
                    new Point(24, 39),
                    new Point(136, 121),
                    new Point(212, 231),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(115, 116),
                    new Point(255, 255)
                })));
            // Last table in the Berserk chain; its third list ends at (206, 193) rather than at
            // input 255.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(33, 0),
                    new Point(104, 139),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(9, 0),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(206, 193),
                })));

            // -68 gives a matrix factor of (-68 + 100) / 100 = 0.32, so the saturation step runs
            // for every pixel.
            ProcessWithPsychoLut(lut, -68);
        }

        /// <summary>
        /// Builds the Schizo table from five calls, none repeated, and runs the pixel pass with
        /// saturation 0, so only the Lut changes the colours.
        /// </summary>
        private void ProcessPsychoSchizo()
        {
            var lut = new Lut();
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 97),
                    new Point(158, 147),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(85, 65),
                    new Point(179, 202),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(178, 162),
                })));
            // The same three curves appear again as a later call in the Dippy sequence.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(61, 50),
                    new Point(141, 129),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(12, 0),
                    new Point(131, 128),
                    new Point(237, 225),
                }),
                new List<Point>(new[]
                {
                    new Point(65, 59),
                    new Point(188, 190),
                })));

            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(82, 53),
                    new Point(192, 211),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(73, 56),
                    new Point(192, 206),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(15, 21),
                    new Point(139, 126),
                    new Point(255, 226)
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(30, 29),
                    new Point(141, 114),
                    new Point(255, 255),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(139, 120),
                    new Point(200, 219),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(79, 68),
                    new Point(193, 205),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 24),
                    new Point(122, 116),
                    new Point(253, 232)
                })));

            // 0 makes the saturation test in the pixel loop false, so the matrix built there is
            // never applied to any pixel.
            ProcessWithPsychoLut(lut, 0);
        }

        /// <summary>
        /// Builds the Dippy table from eleven ApplyLut calls on one Lut, then runs the pixel pass
        /// with saturation -59.
        /// </summary>
        private void ProcessPsychoDippy()
        {
            var lut = new Lut();
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(14, 0),
                    new Point(255, 255),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(113, 134),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(79, 68),
                    new Point(193, 205),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(32, 0),
                    new Point(118, 137),
                    new Point(255, 255)
                })));

            // Only call in the Dippy sequence with five points in its first list.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(57, 50),
                    new Point(134, 106),
                    new Point(232, 199),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 44),
                    new Point(163, 152),
                    new Point(201, 220),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 83),
                    new Point(115, 126),
                    new Point(255, 254)
                })));
            // This call and the next repeat the first two calls of this method exactly.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(14, 0),
                    new Point(255, 255),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(113, 134),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(79, 68),
                    new Point(193, 205),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(32, 0),
                    new Point(118, 137),
                    new Point(255, 255)
                })));

            // This call and the three after it are the same as the first four calls of the Berserk
            // sequence.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(21, 20),
                    new Point(131, 136),
                    new Point(255, 212)
                })));

            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(76, 47),
                    new Point(205, 227),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(134, 126),
                    new Point(200, 211),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(6, 57),
                    new Point(143, 140),
                    new Point(255, 212),
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(241, 255)
                })));
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(68, 97),
                    new Point(140, 118),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(255, 255)
                }),
                new List<Point>(new[]
                {
                    new Point(59, 26),
                    new Point(150, 148),
                    new Point(255, 205),
                })));

            // Same three curves as the second call of the Schizo sequence.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(61, 50),
                    new Point(141, 129),
                    new Point(255, 255),
                }),
                new List<Point>(new[]
                {
                    new Point(12, 0),
                    new Point(131, 128),
                    new Point(237, 225),
                }),
                new List<Point>(new[]
                {
                    new Point(65, 59),
                    new Point(188, 190),
                })));

            // Final single-list call; its last point is (207, 255) rather than one at input 255.
            lut.ApplyLut(
                Lut.CreateFromRgbCurves(new List<Point>(new[]
                {
                    new Point(0, 0),
                    new Point(70, 35),
                    new Point(151, 124),
                    new Point(207, 255),
                })));

            // -59 gives a matrix factor of (-59 + 100) / 100 = 0.41, so the saturation step runs
            // for every pixel.
            ProcessWithPsychoLut(lut, -59);
        }

        /// <summary>
        /// Psycho mode.
        /// </summary>
        public enum PsychoMode
        {
            /// <summary>
            /// Berserk mode.
            /// </summary>
            Berserk,

            /// <summary>
            /// Schizo mode.
            /// </summary>
            Schizo,

            /// <summary>
            /// Dippy mode.
            /// </summary>
            Dippy,
        }
    }
}
