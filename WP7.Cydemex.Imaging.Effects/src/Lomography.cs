using System;
using WP7.Cydemex.Imaging;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory (EffectCategory.Retro)]
	public class Lomography : BaseEffect
	{
		#region Static Members

		public static DoublePropertyConfiguration AmountConfiguration {
			get { return new DoublePropertyConfiguration (50.0, 25.0, 100.0); }
		}

		public static DoublePropertyConfiguration RadiusConfiguration {
			get { return new DoublePropertyConfiguration (50.0, 0.0, 100.0); }
		}

		#endregion

		#region Property Fields

		private double _amountProperty = AmountConfiguration.DefaultValue;
		private double _radiusProperty = RadiusConfiguration.DefaultValue;

		#endregion

		#region Private Fields

		private byte[] _lutR;
		private byte[] _lutG;
		private double _centerX;
		private double _centerY;
		private double _scaleX;
		private double _scaleY;
		private double _radius;
		private double _maxRadius;
		private double _smoothness;

		#endregion

		#region Constructors

		public Lomography () : base ()
		{
		}

		public Lomography (WriteableBitmap bitmap) : base (bitmap)
		{
		}

		internal Lomography (BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
			: base (master, bitmap, progressBegin, progressEnd)
		{
		}

		#endregion

		#region Public Properties

		public double Amount {
			get { return _amountProperty; }
			set { _amountProperty = AmountConfiguration.FixValue (value); }
		}

		public double Radius {
			get { return _radiusProperty; }
			set { _radiusProperty = RadiusConfiguration.FixValue (value); }
		}

		#endregion

		#region Overrides

		protected override void Initialize ()
		{
			// Distances along the shorter side are stretched so the clear area follows the image's
			// aspect; a 400x800 image gets scaleX 2 and scaleY 1.
			_scaleX = System.Math.Max ((double)SourceHeight / (double)SourceWidth, 1);
			_scaleY = System.Math.Max ((double)SourceWidth / (double)SourceHeight, 1);
			_centerX = 0.5 * SourceWidth;
			_centerY = 0.5 * SourceHeight;
			_maxRadius = System.Math.Max (SourceWidth, SourceHeight);
			// Radius is a percent of the longer side: 800 px with Radius 50 leaves a 400 px zone
			// without darkening.
			_radius = (Radius / 100D) * _maxRadius;
			// With smoothness 1, a pixel is fully black once it lies _maxRadius beyond the clear
			// zone.
			_smoothness = 1;

			_lutR = new byte[256];
			_lutG = new byte[256];

			// Contrast around 127 is applied to red and green only; blue gets just the vignette.
			// With Amount 50, 200 maps to 73*1.5+127 = 236.5 before clamping.
			double r = (Amount / 100.0);
			double g = (Amount / 100.0);
			for (int i = 0; i < 256; i++) {
				_lutR [i] = MathHelper.ClampToByte ((i - 127.0) * (r + 1.0) + 127.0);
				_lutG [i] = MathHelper.ClampToByte ((i - 127.0) * (g + 1.0) + 127.0);
			}
		}

		protected override void Execute ()
		{
			var bmp = Source;
			int[] pixels = bmp.Pixels;
			int width = bmp.PixelWidth;
			int height = bmp.PixelHeight;
			int progress = 0;

			int i = 0;
			int c;
			byte r, g, b;
			double px, py, dist, coef;

			for (int y = 0; y < height && !Cancelled; y++) {
				py = (_centerY - y) * _scaleY;

				for (int x = 0; x < width; x++) {
					c = pixels [i];
					r = (byte)(c >> 16);
					g = (byte)(c >> 8);
					b = (byte)c;

					px = (_centerX - x) * _scaleX;
					dist = MathHelper.Distance (px, py);

					if (dist > _radius) {
						coef = MathHelper.Clamp ((dist - _radius) / _maxRadius / _smoothness, 0.0, 1.0);
						r = (byte)MathHelper.Lerp (r, 0, coef);
						g = (byte)MathHelper.Lerp (g, 0, coef);
						b = (byte)MathHelper.Lerp (b, 0, coef);
					}

					// The tables are applied after darkening, so vignetted pixels also get the
					// contrast boost.
					r = _lutR [r];
					g = _lutG [g];

					pixels [i] = (0xFF << 24) | (r << 16) | (g << 8) | b;
					i++;
				}

				progress = (int)(((y + 1) * 100.0) / height);
				if (progress % 5 == 0)
					UpdateProgress (progress);
			}
		}

		#endregion
	}
}
