/*
 * Reduces each color channel to a small set of evenly spaced values. Initialize builds a 256-entry
 * lookup table from Levels, so it must run before Execute. Execute then maps the red, green and
 * blue bytes of each pixel it visits through that table, in place, and writes alpha back as fully
 * opaque.
 */
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory(EffectCategory.CommonEffects, true, true)]
	public class Posterize : BaseEffect
	{
		private byte[] _lut;
		private int _levelsProperty = LevelsConfiguration.DefaultValue;

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Posterize() { }
		public Posterize(WriteableBitmap bitmap) : base(bitmap) { }
		
		internal Posterize(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd) :
			base(master, bitmap, progressBegin, progressEnd)
		{ }

		#endregion

		#region Property Configuration

		/// <summary>
		/// Configuration for the levels property.
		/// </summary>
		public static Int32PropertyConfiguration LevelsConfiguration
		{
			get
			{
				return new Int32PropertyConfiguration(
					8,
					1,
					32
					);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Levels of saturation by channel.
		/// </summary>
		public int Levels
		{
			get
			{
				return _levelsProperty;
			}
			set
			{
				_levelsProperty = LevelsConfiguration.FixValue(value);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			_lut = new byte[256];
			int levels = Levels;
			for (int k = 0; k < 256; k++)
			{
				// Scales k to the range 0 to levels, rounds to the nearest step, then scales back.
				// With Levels 8, k = 100 gives 0.392 * 8 = 3.14, which rounds to 3; then 3 / 8 *
				// 255 = 95.6, which the byte cast truncates to 95. The ends map to themselves (0
				// to 0, 255 to 255), so the table holds levels + 1 distinct outputs.
				double tmp = k / 255.0;
				tmp *= levels;
				tmp = MathHelper.Round(tmp);
				tmp /= levels;
				_lut[k] = (byte)(tmp * 255);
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
				byte or, og, ob;

				for (double j = 0; j < height && !Cancelled; j++)
				{
					for (int i = 0; i < width; i++)
					{
						p = pixels[index];
						or = (byte)(p >> 16);
						og = (byte)(p >> 8);
						ob = (byte)(p);

						or = _lut[or];
						og = _lut[og];
						ob = _lut[ob];

						pixels[index] = unchecked((int)0xFF000000) | (or << 16) | (og << 8) | ob;
						index++;
					}
					// Progress is the percentage of rows done, and it is reported only when it
					// lands on a multiple of 5.
					progress = (int)((j + 1) * 100 / height);
					if (progress % 5 == 0)
						UpdateProgress(progress);
				}
			}
		}
		#endregion
	}
}
