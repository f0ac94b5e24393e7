using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WP7.Cydemex.Imaging;
using System.Windows.Media.Imaging;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.Imaging.Effects
{
	[EffectCategory (EffectCategory.Retro)]
	public class Retro : BaseEffect
	{
		/// <summary>
		/// Each value has its own case in Execute; Lovely is the default.
		/// </summary>
		public enum RetroMode
		{
			Lovely,
			Reddish,
			Greenish,
			Bluish,
			Burned,
			Dodged,
			ExtremeDamage,
			BrokenCamera
		}

		public static EnumPropertyConfiguration<RetroMode> ModeConfiguration{
			get{ return new EnumPropertyConfiguration<RetroMode>(RetroMode.Lovely); }
		}

		#region Property Fields

		private RetroMode _modeProperty = ModeConfiguration.DefaultValue;

		#endregion

		#region Constructors

		public Retro () : base ()
		{
		}

		public Retro (WriteableBitmap bitmap) : base (bitmap)
		{
		}

		internal Retro (BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
			: base (master, bitmap, progressBegin, progressEnd)
		{
		}

		#endregion

		#region Public Properties

		public RetroMode Mode {
			get { return _modeProperty; }
			set { _modeProperty = ModeConfiguration.FixValue (value); }
		}

		#endregion

		#region Overrides

		protected override void Initialize ()
		{
		}

		protected override void Execute ()
		{
			// A value with no case here, such as a cast integer outside the enum, throws
			// NotSupportedException.
			switch (Mode) {
				case RetroMode.Lovely:
					ProcessRetroLovely ();
					break;
				case RetroMode.Reddish:
					ProcessRetroReddish ();
					break;
				case RetroMode.Greenish:
					ProcessRetroGreenish ();
					break;
				case RetroMode.Bluish:
					ProcessRetroBluish ();
					break;
				case RetroMode.Burned:
					ProcessRetroBurned ();
					break;
				case RetroMode.Dodged:
					ProcessRetroDodged ();
					break;
				case RetroMode.ExtremeDamage:
					ProcessRetroExtremeDamage ();
					break;
				case RetroMode.BrokenCamera:
					ProcessRetroBrokenCamera ();
					break;
				default:
					throw new NotSupportedException ();
			}
		}

		#endregion

		#region Private Utils

		/// <summary>
		/// Maps each channel of every pixel through its own 256-entry table, in place, and forces
		/// alpha to 255; byte indices keep lookups in range.
		/// </summary>
		private void ProcessWithRetroLut (Lut lut)
		{
			var bmp = Source;
			int[] pixels = bmp.Pixels;
			int width = bmp.PixelWidth;
			int height = bmp.PixelHeight;
			int progress = 0;
			byte[] tableR = lut.R;
			byte[] tableG = lut.G;
			byte[] tableB = lut.B;
			int i = 0;

			#region Main loop

			// Cancelling stops between rows and leaves the rows below unchanged.
			for (int y = 0; y < height && !Cancelled; y++) {
				for (int x = 0; x < width; x++) {
					//process single pixel:
					int color = pixels [i];
					byte r = (byte)(color >> 16);
					byte g = (byte)(color >> 8);
					byte b = (byte)color;
					r = tableR [r];
					g = tableG [g];
					b = tableB [b];
					pixels [i] = (0xFF << 24) | (r << 16) | (g << 8) | b;
					i++;
				}

				// Progress is reported only when the percentage lands on a multiple of 5.
				progress = (int)(((y + 1) * 100.0) / height);
				if (progress % 5 == 0)
					UpdateProgress (progress);
			}

			#endregion
		}

		#endregion

		#region Retro Modes

		/// <summary>
		/// Processes bitmap into "Lovely" mode.
		/// </summary>
		private void ProcessRetroLovely ()
		{
			//Create main Lut:
			var mainLut = new Lut ();

			//Create overlay color:
			var overlay = new Color { A = 255, R = 255, G = 247, B = 153 };

			int i = 0;
			double t, tr, tg, tb;

			#region Overlay soft light mode

			// The overlay (255, 247, 153) is soft-lit onto each level, then each entry is moved
			// 0.66 of the way from the input level toward that result.
			for (i = 0; i < 256; i++) {
				t = i / 255.0;
				tr = overlay.R / 255.0;
				tg = overlay.G / 255.0;
				tb = overlay.B / 255.0;

				// Below mid-grey the quadratic branch is used, and from mid-grey up the
				// square-root branch.
				if (t < 0.5) {
					mainLut.R [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (2.0 * t * tr + t * t * (1.0 - 2.0 * tr))), 0.66);
					mainLut.G [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (2.0 * t * tg + t * t * (1.0 - 2.0 * tg))), 0.66);
					mainLut.B [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (2.0 * t * tb + t * t * (1.0 - 2.0 * tb))), 0.66);
				} else {
					mainLut.R [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (System.Math.Sqrt (t) * (2.0 * tr - 1.0) + 2.0 * t * (1.0 - tr))), 0.66);
					mainLut.G [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (System.Math.Sqrt (t) * (2.0 * tg - 1.0) + 2.0 * t * (1.0 - tg))), 0.66);
					mainLut.B [i] = (byte)MathHelper.Lerp (i, MathHelper.ClampToByte (255.0 * (System.Math.Sqrt (t) * (2.0 * tb - 1.0) + 2.0 * t * (1.0 - tb))), 0.66);
				}
			}

			#endregion

			//Create darken and saturation lut:
			var darkenSaturationColor = new Color { A = 255, R = 5, G = 13, B = 56 };

			#region Darken Mode

			// Each level is mixed as x + c - (x*c >> 7): with blue's c = 56, 200 becomes 200+56-87
			// = 169 and 0 becomes 56.
			for (i = 0; i < 256; i++) {
				mainLut.R [i] = MathHelper.ClampToByte (mainLut.R [i] + darkenSaturationColor.R - ((mainLut.R [i] * darkenSaturationColor.R) >> 7));
				mainLut.G [i] = MathHelper.ClampToByte (mainLut.G [i] + darkenSaturationColor.G - ((mainLut.G [i] * darkenSaturationColor.G) >> 7));
				mainLut.B [i] = MathHelper.ClampToByte (mainLut.B [i] + darkenSaturationColor.B - ((mainLut.B [i] * darkenSaturationColor.B) >> 7));
			}

			#endregion

			//Create contrast constant:
			double contrast = 0.2;
			double contrastCast = 0.2;

			#region Contrast and Constant

			// Contrast is stretched about 127 for red and green only; blue keeps its values from
			// the steps above. 227 becomes 100*1.2+127 = 247.
			for (i = 0; i < 256; i++) {
				tr = (mainLut.R [i] - 127.0) * (contrast + 1.0) + 127.0;
				tg = (mainLut.G [i] - 127.0) * (contrastCast + 1.0) + 127.0;

				mainLut.R [i] = MathHelper.ClampToByte (tr);
				mainLut.G [i] = MathHelper.ClampToByte (tg);
			}

			#endregion

			//Process with our retro Lut:
			ProcessWithRetroLut (mainLut);
		}

		/// <summary>
		/// Processes bitmap into "Reddish" mode.
		/// </summary>
		private void ProcessRetroReddish ()
		{
			// Control points are listed with X rising; the lists differ in length and need not
			// start at 0 or end at 255.
			var curveR = new List<Point>();
			curveR.Add(new Point(0, 58));
			curveR.Add(new Point(156, 151));
			curveR.Add(new Point(255, 255));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(108, 109));
			curveG.Add(new Point(194, 190));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 0));
			curveB.Add(new Point(136, 116));
			curveB.Add(new Point(241, 147));

			var lut = Lut.CreateFromRgbCurves(curveR, curveG, curveB);

			ProcessWithRetroLut(lut);
		}

		/// <summary>
		/// Processes bitmap into "Greenish" mode.
		/// </summary>
		private void ProcessRetroGreenish()
		{
			var curveR = new List<Point>();
			curveR.Add(new Point(0, 0));
			curveR.Add(new Point(0, 35));
			curveR.Add(new Point(93, 43));
			curveR.Add(new Point(205, 184));
			curveR.Add(new Point(255, 255));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(217, 202));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 0));
			curveB.Add(new Point(18, 14));
			curveB.Add(new Point(154, 129));
			curveB.Add(new Point(245, 210));
			curveB.Add(new Point(255, 255));

			var lut = Lut.CreateFromRgbCurves(curveR, curveG, curveB);
			ProcessWithRetroLut(lut);
		}

		/// <summary>
		/// Processes bitmap into "Bluish" mode.
		/// </summary>
		private void ProcessRetroBluish()
		{
			var curveR = new List<Point>();
			curveR.Add(new Point(43, 3));
			curveR.Add(new Point(112, 94));
			curveR.Add(new Point(255, 226));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(134, 121));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 45));
			curveB.Add(new Point(130, 121));
			curveB.Add(new Point(255, 255));

			var lut = Lut.CreateFromRgbCurves(curveR, curveG, curveB);
			ProcessWithRetroLut(lut);
		}

		/// <summary>
		/// Processes bitmap into "Burned" mode.
		/// </summary>
		private void ProcessRetroBurned()
		{
			var curve = new List<Point>();
			curve.Add(new Point(30, 29));
			curve.Add(new Point(141, 114));
			curve.Add(new Point(255, 255));

			// One curve on all three channels adjusts tone only; the per-channel curves below add
			// the colour cast.
			var lut1 = Lut.CreateFromRgbCurves(curve, curve, curve);

			var curveR = new List<Point>();
			curveR.Add(new Point(0, 0));
			curveR.Add(new Point(139, 120));
			curveR.Add(new Point(200, 219));
			curveR.Add(new Point(255, 255));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(79, 68));
			curveG.Add(new Point(193, 205));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 24));
			curveB.Add(new Point(122, 116));
			curveB.Add(new Point(253, 232));

			var lut2 = Lut.CreateFromRgbCurves(curveR, curveG, curveB);
			// Only lut1 reaches the pixel pass, so ApplyLut has to carry lut2's mapping into it,
			// and a single pass then applies both.
			lut1.ApplyLut(lut2);

			ProcessWithRetroLut(lut1);
		}

		/// <summary>
		/// Processes bitmap into "Dodged" mode.
		/// </summary>
		private void ProcessRetroDodged()
		{
			var curve = new List<Point>();
			curve.Add(new Point(20, 0));
			curve.Add(new Point(114, 152));
			curve.Add(new Point(255, 255));

			// The shared tone curve comes first and the colour curves are combined into it below,
			// as in Burned.
			var lut1 = Lut.CreateFromRgbCurves( curve, curve, curve);

			var curveR = new List<Point>();
			curveR.Add(new Point(11, 32));
			curveR.Add(new Point(133, 111));
			curveR.Add(new Point(255, 167));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(126, 127));
			curveG.Add(new Point(255, 211));

			var curveB = new List<Point>();
			curveB.Add(new Point(24, 39));
			curveB.Add(new Point(136, 121));
			curveB.Add(new Point(212, 231));

			var lut2 = Lut.CreateFromRgbCurves(curveR, curveG, curveB);
			lut1.ApplyLut(lut2);

			ProcessWithRetroLut(lut1);
		}

		/// <summary>
		/// Processes bitmap into "ExtremeDamage" mode.
		/// </summary>
		private void ProcessRetroExtremeDamage ()
		{
			// This mode uses colour curves only; no tone curve is combined in, unlike Burned and
			// Dodged.
			var curveR = new List<Point>();
			curveR.Add(new Point(0, 97));
			curveR.Add(new Point(158, 147));
			curveR.Add(new Point(255, 255));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 0));
			curveG.Add(new Point(85, 65));
			curveG.Add(new Point(179, 202));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 0));
			curveB.Add(new Point(178, 162));

			var lut = Lut.CreateFromRgbCurves (curveR, curveG, curveB);

			ProcessWithRetroLut (lut);
		}

		/// <summary>
		/// Processes bitmap into "BrokenCamera" mode.
		/// </summary>
		private void ProcessRetroBrokenCamera ()
		{
			var curveR = new List<Point>();
			curveR.Add(new Point(0, 0));
			curveR.Add(new Point(57, 50));
			curveR.Add(new Point(134, 106));
			curveR.Add(new Point(232, 199));
			curveR.Add(new Point(255, 255));

			var curveG = new List<Point>();
			curveG.Add(new Point(0, 44));
			curveG.Add(new Point(163, 152));
			curveG.Add(new Point(201, 220));
			curveG.Add(new Point(255, 255));

			var curveB = new List<Point>();
			curveB.Add(new Point(0, 83));
			curveB.Add(new Point(115, 126));
			curveB.Add(new Point(255, 255));

			var lut = Lut.CreateFromRgbCurves (curveR, curveG, curveB);

			ProcessWithRetroLut (lut);
		}

		#endregion
	}
}
