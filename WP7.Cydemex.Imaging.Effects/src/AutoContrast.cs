/*
 * Stretches contrast by measuring the image's intensity range once in Initialize and then, in
 * Execute, shifting every channel of a pixel by the amount a linear stretch of that range would
 * move the pixel's luminosity. All three channels get the same shift, so colour differences are
 * kept while brightness spreads out.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
    [EffectCategory(EffectCategory.Corrections, false, true)]
	public class AutoContrast : BaseEffect
	{
	    #region Fields

	    private Histogram _histogram;
        private byte[,] _lut;

        #endregion

        #region Ctor

        public AutoContrast()
        {
        }

	    public AutoContrast(WriteableBitmap bitmap) :
			base(bitmap)
		{
		}

		internal AutoContrast(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{
		}

	    #endregion

		#region Methods

		protected override void Initialize()
		{
		    _histogram = new Histogram(Source, Histogram.Sampling.All);

		    double min = _histogram.GetLowerBound(Histogram.Channel.Intensity, 1) / 255.0;
            double max = _histogram.GetUpperBound(Histogram.Channel.Intensity, 1) / 255.0;

		    // Indexed by luminosity first, then channel value; each entry is the channel plus 255
		    // times the luminosity shift k. Example: with min 0.2 and max 0.8, luminosity 51
		    // stretches to 0, so k is -0.2 and channel 100 becomes 49.
		    _lut = new byte[256, 256];

		    for (int h = 0; h < 256; h++)
		    {
		        for (int v = 0; v < 256; v++)
		        {
		            double unit = h / 255.0;

		            double k;
                    if (min != max)
                    {
                        k = (unit - min) / (max - min) - unit;
                    }
                    else
                    {
                        // With no range to stretch, the table becomes the identity instead of
                        // dividing by zero.
                        k = 0;
                    }

		            _lut[h, v] = MathHelper.ClampToByte(255.0 * (k + v / 255.0));
		        }
		    }
		}

		protected override void Execute()
		{
			var bitmap = Source;
			var pixels = bitmap.Pixels;
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;

			int progress = 0;
			int p = 0;

			for (int y = 0; y < height && !Cancelled; y++)
			{
				for (int x = 0; x < width; x++)
				{
				    int pixel = pixels[p];

				    byte r = (byte)(pixel >> 16);
                    byte g = (byte)(pixel >> 8);
                    byte b = (byte)pixel;

                    // The weights add up to 1024, so the shift by 10 divides back into 0..255 and
                    // the byte cast cannot wrap.
                    byte luminosity = (byte)((117 * b + 601 * g + 306 * r) >> 10);

					r = _lut[luminosity, r];
                    g = _lut[luminosity, g];
                    b = _lut[luminosity, b];

                    pixels[p] = unchecked((int)0xff000000) | (r << 16) | (g << 8) | b;

				    p++;
				}

				progress = (int)((y + 1) * 100.0 / height);

				if (progress % 5 == 0)
					UpdateProgress(progress);
			}
		}

		#endregion
	}
}
