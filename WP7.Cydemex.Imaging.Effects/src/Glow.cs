using System.Windows;
using WP7.Cydemex.Imaging;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory (EffectCategory.Retro)]
	public class Glow : BaseEffect
	{
		#region Static Members

		public static DoublePropertyConfiguration SmoothnessConfiguration{
			get { return new DoublePropertyConfiguration(6.0, 0.0, 20.0); }
		}

		public static DoublePropertyConfiguration BrightnessConfiguration {
			get { return new DoublePropertyConfiguration (10.0, -100.0, 100.0); }
		}

		public static DoublePropertyConfiguration ContrastConfiguration {
			get { return new DoublePropertyConfiguration (10.0, -100.0, 100.0); }
		}

		#endregion

		#region Property Fields

		private double _smoothnessProperty = SmoothnessConfiguration.DefaultValue;
		private double _brightnessProperty = BrightnessConfiguration.DefaultValue;
		private double _contrastProperty = ContrastConfiguration.DefaultValue;

		#endregion

		#region Private Fields

		private byte[,] _blendMode;
		private int[] _bcLut;

		#endregion

		#region Constructors

		public Glow () : base ()
		{
		}

		public Glow (WriteableBitmap bitmap) : base (bitmap)
		{
		}

		internal Glow (BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
			: base (master, bitmap, progressBegin, progressEnd)
		{
		}

		#endregion

		#region Public Properties

		public double Smoothness {
			get { return _smoothnessProperty; }
			set { _smoothnessProperty = SmoothnessConfiguration.FixValue (value); }
		}

		public double Brightness {
			get { return _brightnessProperty; }
			set { _brightnessProperty = BrightnessConfiguration.FixValue (value); }
		}

		public double Contrast {
			get { return _contrastProperty; }
			set { _contrastProperty = ContrastConfiguration.FixValue (value); }
		}

		#endregion

		#region Overrides

		protected override void Initialize ()
		{
			// Screen blend table, indexed below as [unblurred channel, adjusted blurred channel].
			_blendMode = BlendHelper.CreateScreenBlendMode (1.0);

			// b spans -255..255 and c spans -1..1; negative contrast multiplies by c+1, positive
			// contrast divides by 1-c.
			double b = (Brightness / 100.0) * 255;
			double c = (Contrast / 100.0);
			double c1 = 1;
			double c2 = 1;

			if (c < 0)
				c1 = c + 1;
			else if (c > 0)
				c2 = 1 - c;

			_bcLut = new int[256];
			// Entries are offsets, not final levels. With Brightness 10 and Contrast 10, i=200
			// gives (73+25.5)/0.9+127 = 236.4, stored as 236-200 = 36.
			for (int i = 0; i < 256; i++)
				_bcLut[i] = (int)(((i - 127) + b) * c1 / c2 + 127) - i;
		}

		protected override void Execute ()
		{
			var bmp = Source;
			int[] pixels = bmp.Pixels;
			int width = bmp.PixelWidth;
			int height = bmp.PixelHeight;
			int progress = 0;

			#region Create Source Bitmap

			// The copy is taken before the blur so the screen blend's base layer is the unblurred
			// image.
			int[] sourceBmp = (int[])pixels.Clone ();

			#endregion

			#region Blur the source

			UpdateProgress (1);
			// The blur reports progress 1 to 50, and the main loop reports 50 to 100.
			new BoxBlur (this, bmp, 1, 50) { Radius = MathHelper.Round (Smoothness) }.Apply ();

			#endregion

			#region Main loop

			int i = 0;
			int gray, sourcePixel;
			byte bR, bG, bB, R, G, B;
			double tr;
			for (int y = 0; y < height && !Cancelled; y++) {
				for (int x = 0; x < width; x++) {
					sourcePixel = sourceBmp [i];
					bR = (byte)(sourcePixel >> 16);
					bG = (byte)(sourcePixel >> 8);
					bB = (byte)(sourcePixel);

					gray = pixels [i];
					R = (byte)(gray >> 16);
					G = (byte)(gray >> 8);
					B = (byte)(gray);

					//Calculate luminance:
					tr = (117 * B + 601 * G + 306 * R) >> 10;
					// The luminance weights sum to 1024, so >>10 keeps tr within 0..255 and a
					// valid table index; white gives 255.
					gray = _bcLut [(int)tr];

					// The same luminance-derived offset is added to every channel, then clamped to
					// a byte.
					R = MathHelper.ClampToByte (R + gray);
					G = MathHelper.ClampToByte (G + gray);
					B = MathHelper.ClampToByte (B + gray);

					//Apply blend mode:
					R = _blendMode [bR, R];
					G = _blendMode [bG, G];
					B = _blendMode [bB, B];

					//Assign:
					pixels [i] = (0xFF << 24) | (R << 16) | (G << 8) | B;
					i++;
				}

				progress = (int)(((y + 1) * 50.0) / height + 50);
				if (progress % 5 == 0)
					UpdateProgress (progress);
			}

			//release sourceBmp:
			GCHelper.Collect(sourceBmp);

			#endregion
		}

		#endregion
	}
}
