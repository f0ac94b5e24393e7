/*
 * Tints the image sepia by turning each pixel into a gray level and looking that level up in three
 * per-channel tables. Initialize fills the tables with gamma curves, each scaled by 1.1 and passed
 * through ClampToByte, so it must run before Execute. Red's exponent below 1 lifts its curve and
 * blue's above 1 lowers it. Execute then rewrites the pixels in place with full alpha.
 */
using System;
using System.Windows.Media.Imaging;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory(EffectCategory.ColorTone, false, true)]
	public class Sepia : BaseEffect
	{
		private byte[] _lutR;
		private byte[] _lutG;
		private byte[] _lutB;

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Sepia() { }
		public Sepia(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal Sepia(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Methods
		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			//z = 255 * pow ((x / 255), gamma)
			// gammaR: 0.833f
			// gammaG: 1.0f
			// gammaB: 1.25f
			_lutR = new byte[256];
			_lutG = new byte[256];
			_lutB = new byte[256];
			for (int k = 0; k < 256; k++)
			{
				_lutR[k] = MathHelper.ClampToByte((255 * Math.Pow(k / 255.0, 0.833)) * 1.1);
				_lutG[k] = MathHelper.ClampToByte((255 * Math.Pow(k / 255.0, 1.0)) * 1.1);
				_lutB[k] = MathHelper.ClampToByte((255 * Math.Pow(k / 255.0, 1.25)) * 1.1);
			}
		}

		protected override void Execute()
		{
			var bitmap = Source;
			var pixels = bitmap.Pixels;
			int width = bitmap.PixelWidth;
			int height = bitmap.PixelHeight;
			int progress = 0;
			int index = 0;

			{
				int p;
				byte or, og, ob, y;

				for (double j = 0; j < height && !Cancelled; j++)
				{
					for (int i = 0; i < width; i++)
					{
						p = pixels[index];
						or = (byte)(p >> 16);
						og = (byte)(p >> 8);
						ob = (byte)(p);

						// The weights 306, 601 and 117 sum to 1024, so shifting by 10 gives a
						// weighted average from 0 to 255. For example, white (255, 255, 255) gives
						// 261120 >> 10 = 255.
						y = (byte)((117 * ob + 601 * og + 306 * or) >> 10);
						or = _lutR[y];
						og = _lutG[y];
						ob = _lutB[y];

						pixels[index] = unchecked((int)0xFF000000) | (or << 16) | (og << 8) | ob;
						index++;
					}
					progress = (int)((j + 1) * 100 / height);
					if (progress % 5 == 0)
						UpdateProgress(progress);
				}
			}
		}
		#endregion
	}
}
