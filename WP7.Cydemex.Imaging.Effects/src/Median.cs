/*
 * Median filter: it supplies the per-pixel step of LocalHistogramBaseEffect by returning the 50th
 * percentile of the histograms it receives. Every constructor sets Amount from this class's own
 * configuration.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Stylize, true)]
    public class Median : LocalHistogramBaseEffect
    {
        /// <summary>
        /// Amount configuration.
        /// </summary>
        public static Int32PropertyConfiguration AmountConfiguration
        {
            get { return new Int32PropertyConfiguration(5, 1, 20); }
        }

        public Median()
        {
            // The base field starts at the base configuration's default of 0.
            Amount = AmountConfiguration.DefaultValue;
        }

        public Median(WriteableBitmap bitmap)
            : base(bitmap)
        {
            Amount = AmountConfiguration.DefaultValue;
        }

        internal Median(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : base(master, bitmap, progressBegin, progressEnd)
        {
            Amount = AmountConfiguration.DefaultValue;
        }

        /// <summary>
        /// The centre pixel's r, g and b are unused. The result comes only from area and the
        /// histograms hr, hg and hb.
        /// </summary>
        public override int Apply(byte r, byte g, byte b, int area, int[] hr, int[] hg, int[] hb)
        {
            return GetPercentile(50, area, hr, hg, hb);
        }
    }
}
